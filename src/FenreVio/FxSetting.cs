using UnityEngine;

namespace FenreVio
{
    /// <summary>
    /// Put on an effect's root: the effect shows only from effect level m_minLevel up.
    /// </summary>
    public class FxSetting : MonoBehaviour
    {
        public int m_minLevel = 0;

        public void ApplyFx(int fxLevel)
        {
            gameObject.SetActive(fxLevel >= m_minLevel);
        }
    }
}
