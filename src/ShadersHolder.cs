/*
 * Component that only holds an inspector-assigned array of shaders.
 */
using UnityEngine;
public class ShadersHolder : MonoBehaviour
{
    public Shader[] List;


}
