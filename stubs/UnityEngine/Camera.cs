// Stand-in for UnityEngine.Camera: a component with the settings the game sets; it renders nothing.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
    }
}
