/*
 * Draws batches of point vertices in an OpenTK window. Callers build a shader program with
 * SetupShaders, load textures with SetupTexture and upload vertices through Render. Render creates
 * a vertex array and buffer the first time it sees a batch and registers the batch under its
 * vertex array id. Each frame, OnRenderFrame binds every registered batch's texture and vertex
 * array, re-sends the uniform values UpdateUniform stored for it, and draws its points.
 */
using System;
using System.Collections.Generic;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Graphics;

namespace Render
{
	public class Renderer : GameWindow
	{
		/// <summary>
		/// Programs keyed by GL program id for SetupUniforms; an unknown id throws
		/// KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<int, ShaderProgram> _shaderPrograms = new Dictionary<int, ShaderProgram>();
		/// <summary>
		/// Every batch in here is drawn each frame; Render adds or replaces entries.
		/// </summary>
		private readonly Dictionary<int, VertexBatch> _vertexBatchInfos = new Dictionary<int, VertexBatch>();
		/// <summary>
		/// For each vertex array id, the latest Vector2 per uniform name, so batches sharing one
		/// program can still get different values.
		/// </summary>
		private readonly Dictionary<int, Dictionary<string, Vector2>> _uniformInfos = new Dictionary<int, Dictionary<string, Vector2>>();

		public Renderer(int width, int height, string title = "")
			: base(width, height, new GraphicsMode(16, 16, 0, 0))
		{
			VSync = VSyncMode.On;
            // Only an exactly empty title gets the fallback text; null is passed on unchanged.
            Title = title != ""? title : @"Unknown title";
		}

        protected override void OnRenderFrame(FrameEventArgs e)
		{
            GL.Clear(ClearBufferMask.ColorBufferBit);

			foreach (VertexBatch vertexBatchInfo in _vertexBatchInfos.Values)
			{
				GL.BindTexture(TextureTarget.Texture2D, vertexBatchInfo.TexId);
				GL.BindVertexArray(vertexBatchInfo.VaoId);
				
				if (_uniformInfos.ContainsKey(vertexBatchInfo.VaoId))
				{
					foreach (KeyValuePair<string, Vector2> uniformInfo in _uniformInfos[vertexBatchInfo.VaoId])
					{
						GL.Uniform2(GL.GetUniformLocation(1, uniformInfo.Key), uniformInfo.Value);
					}
				}

				// Size is set by the caller, not by Render, so it has to match the vertex count
				// last uploaded for this batch.
				GL.DrawArrays(BeginMode.Points, 0, vertexBatchInfo.Size);
				GL.BindVertexArray(0);
			}

            SwapBuffers();
        }

		public void SetupScreen()
		{
			GL.Disable(EnableCap.DepthTest);
			GL.Enable(EnableCap.Blend);
			GL.Enable(EnableCap.Texture2D);
			GL.Enable(EnableCap.CullFace);

			// Result is src * srcAlpha + dst * (1 - srcAlpha), so alpha 0.25 keeps 75% of what was
			// already drawn.
			GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
			GL.ClearColor(0f, 0f, 0f, 1f);
		}

		public int SetupShaders()
		{
            var shader = new ShaderProgram();
            shader.AddShader("VS.glsl", ShaderType.VertexShader);
            shader.AddShader("FS.glsl", ShaderType.FragmentShader);
            shader.AddShader("GS.glsl", ShaderType.GeometryShader);
			// Run also makes the program current, which SetupUniforms and the first UpdateUniform
			// overload need, since GL uniform calls write to the current program.
			shader.Run();
			_shaderPrograms.Add(shader.Id, shader);

			return shader.Id;
		}

		public void SetupUniforms(int shaderId)
		{
			ShaderProgram shader = _shaderPrograms[shaderId];

			// Centers a Width by Height region on the origin: in an 800x600 window x spans -400 to
			// 400 and y spans -300 to 300.
			var oMatrix = Matrix4.CreateOrthographic(Width, Height, 0, 1);

			GL.UniformMatrix4(GL.GetUniformLocation(shader.Id, "oMatrix"), false, ref oMatrix);
		}

		public void UpdateUniform(int shaderId, string uniformName, Vector2 value)
		{
			// Sent once, right away; unlike the overload taking a vertex array id, this value is
			// not re-applied in later frames.
			GL.Uniform2(GL.GetUniformLocation(shaderId, uniformName), value);
		}

		public void UpdateUniform(int shaderId, string uniformName, Vector2 value, int vaoId)
		{
			// Stores the value rather than sending it, and a repeated name replaces the old value.
			if (!_uniformInfos.ContainsKey(vaoId))
			{
				_uniformInfos.Add(vaoId, new Dictionary<string, Vector2>());
			}

			if (!_uniformInfos[vaoId].ContainsKey(uniformName))
			{
				_uniformInfos[vaoId].Add(uniformName, value);
			}
			else
			{
				_uniformInfos[vaoId][uniformName] = value;
			}
		}

		public int SetupTexture(string path)
		{
			// A path seen before returns its cached texture id without reloading the image.
			return Texture.GenTex(path);
		}

        public void Render(VertexBatch vertexBatchInfo, List<Vertex> vertexes, BufferUsageHint bufferUsage = BufferUsageHint.DynamicDraw)
		{
            // A zero VaoId marks a batch that was never uploaded. The new id is written into the
            // caller's batch object, so later calls take the replace branch.
            if (vertexBatchInfo.VaoId == 0)
            {
                GL.GenVertexArrays(1, out vertexBatchInfo.VaoId);
				_vertexBatchInfos.Add(vertexBatchInfo.VaoId, vertexBatchInfo);
            }
			else
			{
				_vertexBatchInfos[vertexBatchInfo.VaoId] = vertexBatchInfo;
			}

			GL.BindVertexArray(vertexBatchInfo.VaoId);

			// Created once per batch; later calls overwrite this buffer's contents.
			if (vertexBatchInfo.VboId == 0)
			{
				GL.GenBuffers(1, out vertexBatchInfo.VboId);
			}

			GL.BindBuffer(BufferTarget.ArrayBuffer, vertexBatchInfo.VboId);

			if (vertexes.Count > 0)
			{
				// Byte size is count times 32, so 100 vertices upload 3200 bytes.
				GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(vertexes.Count * Vertex.SizeInBytes), vertexes.ToArray(), bufferUsage);

				GL.EnableVertexAttribArray(0);
				GL.EnableVertexAttribArray(1);
				GL.EnableVertexAttribArray(2);

				// Matches Vertex's layout with a 32-byte stride: offsets 0, 8 and 24 for its three
				// fields.
				GL.VertexAttribPointer(0, 2, VertexAttribPointerType.Float, false, Vertex.SizeInBytes, 0);
				GL.VertexAttribPointer(1, 4, VertexAttribPointerType.Float, false, Vertex.SizeInBytes, Vector2.SizeInBytes);
				GL.VertexAttribPointer(2, 2, VertexAttribPointerType.Float, false, Vertex.SizeInBytes, Vector2.SizeInBytes + Vector4.SizeInBytes);
			}
			else
			{
				// An empty list shrinks the buffer to zero bytes and turns the attributes off.
				GL.BufferData(BufferTarget.ArrayBuffer, IntPtr.Zero, IntPtr.Zero, bufferUsage);

				GL.DisableVertexAttribArray(0);
				GL.DisableVertexAttribArray(1);
				GL.DisableVertexAttribArray(2);
			}
			
			GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
			GL.BindVertexArray(0);
		}
    }
}
