#version 330

layout(location = 0) in vec2 position;
layout(location = 1) in vec4 textureCoord;
layout(location = 2) in vec2 size;

out vec4 vTextureCoord;
out vec2 vSize;

void main()
{
	gl_Position = vec4(position, 0.0, 1.0);
	vTextureCoord = textureCoord;
	vSize = size;
}
