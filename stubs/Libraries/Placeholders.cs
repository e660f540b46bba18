// Placeholders for outside libraries that src/'s library fragments name (TriangleNet, Poly2Tri, LibTessDotNet,
// TMeshRenderer). Nothing in src/ calls a member of them, so they are empty types that only let the fragments compile.
namespace TriangleNet { public class Mesh { } }
namespace TriangleNet.Data { public class Vertex { } }
namespace TriangleNet.Geometry { public class InputGeometry { } public class Point { } }
namespace TriangleNet.Tools { public class VoronoiRegion { } }
namespace Poly2Tri.Triangulation { public class TriangulationPoint { } public class TriangulationContext { } }
namespace Poly2Tri.Triangulation.Delaunay { public class DelaunayTriangle { } }
namespace LibTessDotNet { public struct Vec3 { } }
namespace TMeshRenderer.Core { public class RenderData { } }
