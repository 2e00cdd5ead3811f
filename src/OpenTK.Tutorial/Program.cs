/*
 * Opens an 800 x 600 window, builds and links the shaders, sets their uniforms, uploads two
 * textured sprites as one batch and shifts them 50 pixels down through the offset uniform before
 * Run starts.
 */
using System.Collections.Generic;
using Render;

namespace OpenTK.Tutorial
{
	public static class Program
	{
		public static void Main()
		{
			var renderer = new Renderer(800, 600, "OpenTK Tutorial");
			renderer.SetupScreen();
			int shaderId = renderer.SetupShaders();
			renderer.SetupUniforms(shaderId);

			// Position is each sprite's centre in pixels from the window centre and Size its width
			// and height, so the first sprite spans x -182 to -119.
			var vertexes = new List<Vertex>
			{
				new Vertex { Position = new Vector2(-150, 0), TextureCoord = new Vector4(0, 0, 1, 1), Size = new Vector2(64, 64) },
				new Vertex { Position = new Vector2(150, 50), TextureCoord = new Vector4(0, 0, 1, 1), Size = new Vector2(128, 96) }
			};
			var batch = new VertexBatch { TexId = renderer.SetupTexture("texture.png"), Size = vertexes.Count };
			renderer.Render(batch, vertexes);
			// This call must follow Render, because it needs the batch.VaoId that drawing the
			// batch uses.
			renderer.UpdateUniform(shaderId, "offset", new Vector2(0, -50), batch.VaoId);
			renderer.Run();
		}
	}
}
