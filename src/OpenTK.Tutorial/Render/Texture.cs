using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using OpenTK.Graphics.OpenGL;

namespace Render
{
	public class Texture
	{
		/// <summary>
		/// Keyed by the exact path string and shared by all callers.
		/// </summary>
		public static Dictionary<string, int> TextureCache = new Dictionary<string, int>();

		public static int GenTex(string path)
		{
			if (TextureCache.ContainsKey(path))
			{
				return TextureCache[path];
			}

			int texId = GL.GenTexture();

			GL.BindTexture(TextureTarget.Texture2D, texId);

			// Create bitmap image with loaded image file
			var bmp = new Bitmap(path);
			// Format32bppArgb is stored as B,G,R,A bytes on little-endian machines, which matches
			// the Bgra upload below.
			var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly,
				System.Drawing.Imaging.PixelFormat.Format32bppArgb);

			// Generate OpenGL 2D texture
			GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, data.Width, data.Height, 0,
				OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, data.Scan0);

			// Unlock memory of bitmap data and dispose it
			bmp.UnlockBits(data);
			bmp.Dispose();

			// Set texture related parameters
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)All.Nearest);
			// No mipmaps are created, so the filters must be non-mipmapped or the texture is
			// incomplete.
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)All.Nearest);

			// Add texture id to cache
            TextureCache.Add(path, texId);

			return texId;
		}
	}
}
