/*
 * Contract for a mesh view: Voronoi and region toggles, zoom, resize, setup and RenderData input.
 */
namespace TMeshRenderer.Core
{
	public interface IMeshRenderer
	{
		bool ShowVoronoi { get; set; }
		bool ShowRegions { get; set; }

		void Zoom(float x, float y, int delta);
		void HandleResize();
		void Initialize();
		void SetData(RenderData data);
	}
}
