/*
 * Enumerates the clockwise, counterclockwise and collinear orientation results, numbered zero to
 * two.
 */
namespace FarseerPhysics.Common.Decomposition.CDT
{
	public enum Orientation
	{
		CW = 0,
		CCW = 1,
		Collinear = 2,
	}
}
