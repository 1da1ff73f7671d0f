// Stand-in for DragonBones' Unity armature: it only keeps whether its animation plays. No
// renderer behind it.
using UnityEngine;

namespace DragonBones
{
    public sealed class Animation
    {
        public bool isPlaying { get; private set; }
        public void Play(string animationName = null, int playTimes = -1) { isPlaying = true; }
        public void Stop(string animationName) { isPlaying = false; }
    }

    public class UnityArmatureComponent : Behaviour
    {
        [System.NonSerialized] Animation _animation = new Animation();
        public Animation animation => _animation;
    }
}
