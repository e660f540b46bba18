/*
 * Contract for an algorithm that triangulates a Mesh and returns an int result.
 */
namespace TriangleNet.Algorithm
{
	public interface ITriangulator
	{
		int Triangulate(Mesh mesh);
	}
}
