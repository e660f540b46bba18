/*
 * Declares the tessellator's shared types: a combine callback, contour orientation and output
 * element choices, a vertex that carries user data, and the winding rules.
 */
namespace LibTessDotNet
{
	/// <summary>
	/// Receives a position plus arrays of data objects and float weights, and returns an object.
	/// </summary>
	public delegate object CombineCallback(Vec3 position, object[] data, float[] weights);

	public enum ContourOrientation
	{
		Original = 0,
		Clockwise = 1,
		CounterClockwise = 2,
	}

	public struct ContourVertex
	{
		public Vec3 Position;
		public object Data;
	}

	public enum ElementType
	{
		Polygons = 0,
		ConnectedPolygons = 1,
		BoundaryContours = 2,
	}

	public enum WindingRule
	{
		EvenOdd = 0,
		NonZero = 1,
		Positive = 2,
		Negative = 3,
		AbsGeqTwo = 4,
	}
}
