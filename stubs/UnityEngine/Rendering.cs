// Stand-in for the Unity rendering parts the scene code touches: Light, Renderer, MeshRenderer,
// MeshFilter, Mesh, Material, Texture and StaticBatchingUtility. Nothing is drawn; Combine marks the
// renderers of the objects it batches.
namespace UnityEngine
{
    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2,
    }

    public class Light : Behaviour
    {
        public LightShadows shadows { get; set; }
    }

    public class Material : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];

        public int vertexCount
        {
            get { return vertices.Length; }
        }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials { get; set; } = new Material[0];
        public bool isPartOfStaticBatch { get; internal set; }

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new Material[] { value }; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Only flags renderers that have a mesh and ignores staticBatchRoot; unlike Unity, no
        /// meshes are merged.
        /// </summary>
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
            foreach (GameObject go in gos)
            {
                Renderer r = go.GetComponent<Renderer>();
                MeshFilter f = go.GetComponent<MeshFilter>();
                if (r != null && f != null && f.sharedMesh != null)
                    r.isPartOfStaticBatch = true;
            }
        }
    }
}
