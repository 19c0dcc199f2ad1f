// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Imaging): the game imports the
// namespace and calls nothing in it; Texture2D reads its image size here.
using System.IO;

namespace Sce.PlayStation.Core.Imaging
{
	internal static class PngHeader
	{
		/// <summary>
		/// Width and height from the IHDR chunk that starts every PNG file.
		/// </summary>
		internal static void ReadSize(string filename, out int width, out int height)
		{
			using (var reader = new BinaryReader(File.OpenRead(filename))) {
				byte[] head = reader.ReadBytes(24);
				if (head.Length < 24 || head[1] != 'P' || head[2] != 'N' || head[3] != 'G' || head[12] != 'I' || head[13] != 'H') {
					throw new InvalidDataException(filename + " is not a PNG file");
				}
				width = (head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19];
				height = (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23];
			}
		}
	}
}
