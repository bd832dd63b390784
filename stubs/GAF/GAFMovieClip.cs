// Stand-in for the GAF animation player (GAF.Core.GAFMovieClip): keeps the frame it was sent to.
using UnityEngine;

namespace GAF.Core
{
    /// <summary>A renderer stand-in: nothing is drawn; it remembers the frame and that it plays.</summary>
    public class GAFMovieClip : MonoBehaviour
    {
        public uint currentFrame { get; private set; }
        public bool isPlaying { get; private set; }

        public void gotoAndPlay(uint frame)
        {
            currentFrame = frame;
            isPlaying = true;
        }
    }
}
