// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Graphics): a graphics context whose
// "screen" is the list of nodes the last presented frame drew, and textures that know their PNG size.
using System;
using System.Collections.Generic;
using System.IO;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.Core.Graphics
{
	public enum BlendFuncMode { Add }

	public enum BlendFuncFactor
	{
		Zero, One, SrcColor, OneMinusSrcColor, DstColor, OneMinusDstColor,
		SrcAlpha, OneMinusSrcAlpha, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate
	}

	public struct BlendFunc
	{
		BlendFuncMode Mode;
		BlendFuncFactor SrcFactor;
		BlendFuncFactor DstFactor;

		public BlendFunc(BlendFuncMode mode, BlendFuncFactor src, BlendFuncFactor dst)
		{
			Mode = mode;
			SrcFactor = src;
			DstFactor = dst;
		}
	}

	public class GraphicsContext : IDisposable
	{
		/// <summary>
		/// What the last presented frame shows: one line per drawn node, in draw order.
		/// </summary>
		internal static List<string> Screen = new List<string>();

		internal List<string> backBuffer = new List<string>();
		Vector4 clearColor;

		public void SetClearColor(Vector4 color)
		{
			clearColor = color;
		}

		public void SwapBuffers()
		{
			Screen = backBuffer;
			backBuffer = new List<string>();
		}

		public void Dispose()
		{
		}
	}

	public class Texture2D : IDisposable
	{
		internal string FileName;
		public int Width { get; private set; }
		public int Height { get; private set; }

		/// <summary>
		/// Reads the size from the PNG header; a missing file throws, as on the device.
		/// </summary>
		public Texture2D(string filename, bool mipmap)
		{
			FileName = filename;
			int width, height;
			PngHeader.ReadSize(filename, out width, out height);
			Width = width;
			Height = height;
		}

		public void Dispose()
		{
		}
	}
}
