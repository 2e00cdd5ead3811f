/*
 * GL ids and point count for one draw; zero ids mean not yet created.
 */
namespace Render
{
    public class VertexBatch
    {
		public int VaoId;
		public int VboId;
	    public int TexId;
	    public int Size;
    }
}
