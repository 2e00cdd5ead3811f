#version 330

uniform sampler2D tex;

in vec2 fTextureCoord;

out vec4 color;

void main()
{
	color = texture(tex, fTextureCoord);
}
