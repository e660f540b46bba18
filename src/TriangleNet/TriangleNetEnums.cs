/*
 * Holds result codes and options: three internal enums for direction search, vertex insertion and
 * point location outcomes, and public choices for node numbering, triangulation algorithm and
 * vertex kind.
 */
namespace TriangleNet
{
	internal enum FindDirectionResult
	{
		Within = 0,
		Leftcollinear = 1,
		Rightcollinear = 2,
	}

	internal enum InsertVertexResult
	{
		Successful = 0,
		Encroaching = 1,
		Violating = 2,
		Duplicate = 3,
	}

	internal enum LocateResult
	{
		InTriangle = 0,
		OnEdge = 1,
		OnVertex = 2,
		Outside = 3,
	}

	public enum NodeNumbering
	{
		None = 0,
		Linear = 1,
		CuthillMcKee = 2,
	}

	public enum TriangulationAlgorithm
	{
		Dwyer = 0,
		Incremental = 1,
		SweepLine = 2,
	}

	public enum VertexType
	{
		InputVertex = 0,
		SegmentVertex = 1,
		FreeVertex = 2,
		DeadVertex = 3,
		UndeadVertex = 4,
	}
}
