using UnityEngine;
using static LudoStart.SceneParts;

namespace LudoStart
{
	/// <summary>
	/// The demo board scene: AnimationTween with the tile and piece prefabs and the region its 25
	/// tiles go under, laid out 5 a line by its grid once they are all there.
	/// </summary>
	public static class DemoScene
	{
		public static void Build()
		{
			AnimationTween demo = new GameObject("DemoBoard").AddComponent<AnimationTween>();
			demo.tiles = TilePrefab();
			demo.piece = PiecePrefab();
			demo.grid = Grid(demo.transform, "Region", 5, 40f, -80f, 80f);
			demo.parentRegion = demo.grid.gameObject;
		}
	}
}
