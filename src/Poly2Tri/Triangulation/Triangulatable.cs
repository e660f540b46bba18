/*
 * Defines what a triangulation input exposes: its points, the resulting triangles, its mode, a
 * preparation step and ways to add or clear triangles, with three input modes.
 */
using System.Collections.Generic;
using Poly2Tri.Triangulation.Delaunay;

namespace Poly2Tri.Triangulation
{
	public interface Triangulatable
	{
		IList<TriangulationPoint> Points { get; }
		IList<DelaunayTriangle> Triangles { get; }
		TriangulationMode TriangulationMode { get; }

		void PrepareTriangulation(TriangulationContext tcx);
		void AddTriangle(DelaunayTriangle t);
		void AddTriangles(IEnumerable<DelaunayTriangle> list);
		void ClearTriangles();
	}

	public enum TriangulationMode
	{
		Unconstrained = 0,
		Constrained = 1,
		Polygon = 2,
	}
}
