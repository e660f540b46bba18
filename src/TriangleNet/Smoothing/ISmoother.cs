/*
 * Contract for a smoother exposing a single parameterless Smooth call.
 */
namespace TriangleNet.Smoothing
{
	public interface ISmoother
	{
		void Smooth();
	}
}
