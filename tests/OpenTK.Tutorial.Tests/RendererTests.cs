/*
 * Checks Renderer against a live OpenGL context. The tests confirm that texture ids are reused per
 * image path and that a shader that fails to compile throws with its log. They also check that
 * sprites land on the exact pixels expected, found by reading back pixels around their edges. Each
 * test starts in the assembly directory with an empty texture cache.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Render;
using Xunit;

namespace Tests
{
	public class RendererTests
	{
		private const int White = 0xFFFFFF;

		/// <summary>
		/// Subclasses Renderer so a test can call OnRenderFrame and draw one frame on demand, at
		/// the 800 x 600 size that Pixel assumes.
		/// </summary>
		private class FrameRenderer : Renderer
		{
			public FrameRenderer()
				: base(800, 600)
			{
			}

			public void Frame()
			{
				OnRenderFrame(new FrameEventArgs());
			}
		}

		public RendererTests()
		{
			// Relative paths such as texture.png and VS.glsl resolve against this directory, and
			// the shader test changes it.
			Environment.CurrentDirectory = Path.GetDirectoryName(typeof(RendererTests).Assembly.Location);
			// TextureCache is reached through the type, so it outlives each renderer; clearing it
			// keeps ids from one test out of the next.
			Texture.TextureCache.Clear();
		}

		[Fact]
		public void SetupTexture_GivesOneIdPerImagePath()
		{
			// A fresh 2 x 2 PNG under a random name gives a second path that cannot already be
			// cached.
			string other = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
			using (var bitmap = new Bitmap(2, 2))
			{
				bitmap.Save(other);
			}

			using (var renderer = new Renderer(64, 64))
			{
				int texId = renderer.SetupTexture("texture.png");

				Assert.Equal(texId, renderer.SetupTexture("texture.png"));
				Assert.NotEqual(texId, renderer.SetupTexture(other));
			}
		}

		[Fact]
		public void SetupShaders_LinksShippedShadersAndThrowsCompileLogOfBadOne()
		{
			using (var renderer = new Renderer(64, 64))
			{
				int linked;
				GL.GetProgram(renderer.SetupShaders(), GetProgramParameterName.LinkStatus, out linked);
				Assert.Equal(1, linked);

				// Points relative paths at a new empty directory holding only a VS.glsl that
				// cannot compile, so the next SetupShaders must fail with the compile log in its
				// message.
				Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
				File.WriteAllText("VS.glsl", "#version 330\nvoid main() { undeclaredName = 1; }");

				var exception = Assert.Throws<ApplicationException>(() => renderer.SetupShaders());
				Assert.Contains("undeclaredName", exception.Message);
			}
		}

		[Fact]
		public void RenderFrame_DrawsBatchAtItsPixelsMovedByOffsetAndNothingOnceEmptied()
		{
			using (var renderer = new FrameRenderer())
			{
				renderer.SetupScreen();
				int shaderId = renderer.SetupShaders();
				renderer.SetupUniforms(shaderId);
				var batch = new VertexBatch { TexId = renderer.SetupTexture("texture.png"), Size = 2 };
				renderer.Render(batch, new List<Vertex> { Sprite(-100, 0, 20, 20), Sprite(100, 50, 40, 30) });

				renderer.Frame();
				AssertSprite(-100, 0, 20, 20);
				AssertSprite(100, 50, 40, 30);
				// The centre lies between the sprites (x -110 to -91 and 80 to 119), so it stays
				// black.
				Assert.Equal(0, Pixel(0, 0));

				renderer.UpdateUniform(shaderId, "offset", new Vector2(30, -40), batch.VaoId);
				renderer.Frame();
				AssertSprite(-70, -40, 20, 20);
				AssertSprite(130, 10, 40, 30);
				// The first sprite's old centre is now clear, so the offset moves the drawing
				// rather than adding a copy.
				Assert.Equal(0, Pixel(-100, 0));

				renderer.Render(batch, new List<Vertex>());
				renderer.Frame();
				Assert.Equal(0, Pixel(-70, -40));
				Assert.Equal(0, Pixel(130, 10));
			}
		}

		private static Vertex Sprite(int x, int y, int width, int height)
		{
			return new Vertex { Position = new Vector2(x, y), TextureCoord = new Vector4(0, 0, 1, 1), Size = new Vector2(width, height) };
		}

		// Checks the corner pixels just inside and just outside a sprite centred on x, y
		private static void AssertSprite(int x, int y, int width, int height)
		{
			// For Sprite(-100, 0, 20, 20): left -110, bottom -10, right -91, top 9, exactly 20
			// pixels each way.
			int left = x - width / 2, bottom = y - height / 2, right = x + width / 2 - 1, top = y + height / 2 - 1;

			// A sprite that is one pixel too large, too small or shifted turns one of these six
			// values wrong.
			Assert.Equal(new[] { White, White, 0, 0, 0, 0 }, new[]
			{
				Pixel(left, bottom), Pixel(right, top),
				Pixel(left - 1, bottom), Pixel(left, bottom - 1), Pixel(right + 1, top), Pixel(right, top + 1)
			});
		}

		// The colour of the pixel x, y from the 800 x 600 window's centre, as 0xRRGGBB
		private static int Pixel(int x, int y)
		{
			var rgb = new byte[3];
			// ReadPixels counts from the bottom-left, so adding 400 and 300 makes y grow upward
			// from the centre, as sprite positions do.
			GL.ReadPixels(400 + x, 300 + y, 1, 1, OpenTK.Graphics.OpenGL.PixelFormat.Rgb, PixelType.UnsignedByte, rgb);

			// Packs red, green and blue into one value; 255, 255, 255 gives 0xFFFFFF, which equals
			// White.
			return rgb[0] << 16 | rgb[1] << 8 | rgb[2];
		}
	}
}
