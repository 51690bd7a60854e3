// Stand-in for the Spine runtime for Unity (Esoteric Software), not Spine's code: written from the game's
// calls. Plain holders: there is no skeletal animation here.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour { }

    public class SkeletonAnimation : SkeletonRenderer { }

    public class BoneFollower : MonoBehaviour
    {
        public SkeletonRenderer skeletonRenderer;
        public string boneName;

        public bool SetBone(string name) { boneName = name; return true; }
        /// <summary>No skeleton here: nothing to bind to, the follower stays where it is.</summary>
        public void Initialize() { }
    }
}
