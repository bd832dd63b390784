// Stand-in for the GAF animation player (GAF.Core.GAFMovieClip): nothing is drawn.
using UnityEngine;

namespace GAF.Core
{
    public class GAFMovieClip : MonoBehaviour
    {
        public void gotoAndPlay(uint frame)
        {
        }
    }
}
