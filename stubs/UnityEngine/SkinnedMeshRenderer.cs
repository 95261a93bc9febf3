// Stand-in for UnityEngine.SkinnedMeshRenderer: a renderer bent by bones, here only its root bone.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Transform rootBone { get; set; }
    }
}
