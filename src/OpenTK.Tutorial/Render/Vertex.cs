/*
 * Fields are packed in declared order into 32 bytes, matching the attribute offsets
 * Renderer.Render sets.
 */
using System;
using System.Runtime.InteropServices;
using OpenTK;

namespace Render
{
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
    public struct Vertex
    {
		public Vector2 Position;
		public Vector4 TextureCoord;
        public Vector2 Size;
		public static readonly int SizeInBytes = Vector2.SizeInBytes + Vector4.SizeInBytes + Vector2.SizeInBytes;
    }
}
