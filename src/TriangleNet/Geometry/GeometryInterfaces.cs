/*
 * Read-only views of segments and triangles: each exposes vertex indices and fetches vertices by
 * position, and triangles add neighbours, segments, a neighbour-support flag, a settable area and
 * a region.
 */
using TriangleNet.Data;

namespace TriangleNet.Geometry
{
	public interface ISegment
	{
		int P0 { get; }
		int P1 { get; }
		int Boundary { get; }

		Vertex GetVertex(int index);
		ITriangle GetTriangle(int index);
	}

	public interface ITriangle
	{
		int ID { get; }

		int P0 { get; }
		int P1 { get; }
		int P2 { get; }

		Vertex GetVertex(int index);

		bool SupportsNeighbors { get; }

		int N0 { get; }
		int N1 { get; }
		int N2 { get; }

		ITriangle GetNeighbor(int index);
		ISegment GetSegment(int index);

		double Area { get; set; }
		int Region { get; }
	}
}
