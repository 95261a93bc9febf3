// Stand-ins for Unity asset types that the game only holds references to.
namespace UnityEngine
{
    public class Shader : Object
    {
    }
}
