// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.HighLevel.GameEngine2D.Base): tile grids,
// a wall-clock timer, colours, blend modes and Pi.
using System;
using System.Diagnostics;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	public struct Vector2i
	{
		public int X;
		public int Y;

		public Vector2i(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	/// <summary>
	/// A texture cut into NumTiles.X by NumTiles.Y tiles.
	/// </summary>
	public class TextureInfo : IDisposable
	{
		public Texture2D Texture;
		public Vector2i NumTiles;

		public TextureInfo(Texture2D texture) : this(texture, new Vector2i(1, 1))
		{
		}

		public TextureInfo(Texture2D texture, Vector2i numTiles)
		{
			Texture = texture;
			NumTiles = numTiles;
		}

		public void Dispose()
		{
		}
	}

	public class Timer
	{
		Stopwatch watch = Stopwatch.StartNew();

		public double Milliseconds()
		{
			return watch.Elapsed.TotalMilliseconds;
		}

		public void Reset()
		{
			watch.Restart();
		}
	}

	public static class Colors
	{
		public static Vector4 Black = new Vector4(0.0f, 0.0f, 0.0f, 1.0f);
	}

	public struct BlendMode
	{
		bool Enabled;
		BlendFunc BlendFunc;

		public BlendMode(bool enabled, BlendFunc blendFunc)
		{
			Enabled = enabled;
			BlendFunc = blendFunc;
		}
	}

	public static class Math
	{
		public const float Pi = 3.14159265f;
	}
}
