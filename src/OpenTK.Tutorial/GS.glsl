#version 330

layout(points) in;
layout(triangle_strip, max_vertices = 4) out;

uniform mat4 oMatrix;
// Moves the whole batch, in pixels
uniform vec2 offset;

in vec4 vTextureCoord[];
in vec2 vSize[];

out vec2 fTextureCoord;

void corner(vec2 side, vec2 textureCoord)
{
	gl_Position = oMatrix * vec4(gl_in[0].gl_Position.xy + offset + side * vSize[0] / 2.0, 0.0, 1.0);
	fTextureCoord = textureCoord;
	EmitVertex();
}

void main()
{
	// Texture rectangle: x = left, y = top, z = right, w = bottom
	vec4 t = vTextureCoord[0];

	corner(vec2(-1.0, -1.0), t.xw);
	corner(vec2(1.0, -1.0), t.zw);
	corner(vec2(-1.0, 1.0), t.xy);
	corner(vec2(1.0, 1.0), t.zy);
	EndPrimitive();
}
