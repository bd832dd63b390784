using System.Collections.Generic;
using System.Linq;
using LudoStart;
using UnityEngine;
using Xunit;

namespace Ludo.Tests
{
    // The demo board scene, built as `-- demo` builds it.
    public class DemoBoardTests
    {
        // AnimationTween lays out 25 tiles five a line; its piece lands on each tile in turn and starts round
        // again (passing over the middle tile on the way back to the first).
        [Fact]
        public void PieceHopsAcrossTheTwentyFiveTilesForever()
        {
            Game.Unload();
            DemoScene.Build();
            AnimationTween demo = Game.Get<AnimationTween>();
            var visited = new List<int>();
            for (int frame = 0; frame <= 225; frame++) // 7.5 s
            {
                for (int i = 0; demo.pieceTrans != null && i < 25; i++)
                {
                    Vector3 d = demo.pieceTrans.position - demo.tileManagers[i].transform.position;
                    if (d.x * d.x + d.y * d.y + d.z * d.z < 0.0001f && (visited.Count == 0 || visited[^1] != i))
                        visited.Add(i);
                }
                PlayerLoop.Frame();
            }
            for (int i = 0; i < 25; i++)
                Assert.Equal(new Vector3(40f * (i % 5), -40f * (i / 5), 0f), demo.tileManagers[i].transform.localPosition);
            Assert.Equal(Enumerable.Range(0, 25), visited.Take(25));
            Assert.Equal(new[] { 0, 1 }, visited.Skip(25).Where(i => i != 12).Take(2));
        }
    }
}
