/*
 * Builds a GL shader program from source files. The constructor creates the program, each
 * AddShader compiles and attaches one file, and Run links it and makes it current. A compile error
 * throws with the driver's log; log and status live in static fields shared by every instance.
 */
using System;
using System.IO;
using OpenTK.Graphics.OpenGL;

namespace Render
{
    internal class ShaderProgram
    {
        public int Id;
		private static int _statusCode;
		private static string _info;

	    public ShaderProgram()
	    {
		    Id = GL.CreateProgram();
	    }

        public void Run()
        {
            GL.LinkProgram(Id);
            GL.GetProgramInfoLog(Id, out _info);
            GL.UseProgram(Id);
        }

        public void AddShader(string path, ShaderType shaderType)
        {
            int shaderObject;

            CompileShader(out shaderObject, File.ReadAllText(path), shaderType);
            
			GL.AttachShader(Id, shaderObject);
            // GL frees the deleted shader only once no program holds it.
            GL.DeleteShader(shaderObject);
        }

        private static void CompileShader(out int shaderObject, string shaderSource, ShaderType shaderType)
        {
            shaderObject = GL.CreateShader(shaderType);

            GL.ShaderSource(shaderObject, shaderSource);
            GL.CompileShader(shaderObject);
            GL.GetShaderInfoLog(shaderObject, out _info);
            GL.GetShader(shaderObject, ShaderParameter.CompileStatus, out _statusCode);

            if (_statusCode != (int)All.True)
            {
                throw new ApplicationException(_info);
            }
        }
    }
}
