using System;
using System.Drawing;
using System.IO;
using Render;
using Xunit;

namespace Tests
{
	public class RendererTests
	{
		public RendererTests()
		{
			Environment.CurrentDirectory = Path.GetDirectoryName(typeof(RendererTests).Assembly.Location);
			Texture.TextureCache.Clear();
		}

		[Fact]
		public void SetupTexture_GivesOneIdPerImagePath()
		{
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
	}
}
