// Stand-in for UnityEngine.AnimationEvent: a call to a named function at a time in a clip.
namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName;
        public string stringParameter;
        public float time;
    }
}
