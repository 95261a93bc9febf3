/*
 * Keeps a UI aim marker over a chosen target and spreads its eight sprites wider or closer
 * according to hit rate. Awake finds the sprites under a "root" child. Aim picks the target, using
 * a head bone when TryLockHead finds one, and places root over it. Refresh places root again and
 * recomputes the spread. Visibility follows m_hide and is applied only inside Refresh and
 * RefreshPosition.
 */
using UnityEngine;
public class AimController : MonoBehaviour
{
    GameObject m_upArrow;
    GameObject m_downArrow;
    GameObject m_leftArrow;
    GameObject m_rightArrow;
    public GameObject m_target;

    GameObject m_upLeftPart;
    GameObject m_upRightPart;
    GameObject m_downLeftPart;
    GameObject m_downRightPart;

    /// <summary>
    /// Spread settings used by Refresh: length_power scales the miss fraction and offset is the
    /// closest an arrow gets. angle_power and angle_offset do the same for the diagonal corner
    /// parts.
    /// </summary>
    public float length_power = 150;
    public float angle_power = 0.5f;
    public float offset = 15;
    public float angle_offset = 20;

    GameObject m_root;

    public bool m_hide = false;
    private float _mLength;

    TweenScale m_tween;

    /// <summary>
    /// Set when m_target is a head bone found by TryLockHead; the marker then skips the 60-unit
    /// upward lift applied in the other case.
    /// </summary>
    private bool _isLockHead = false;

    /// <summary>
    /// Each reference is looked up once, so the prefab must have these children under "root". A
    /// missing child makes Find return null, and reading gameObject on it throws.
    /// </summary>
    void Awake()
    {
        m_root = transform.Find("root").gameObject;
        m_upArrow = transform.Find("root/1").gameObject;
        m_downArrow = transform.Find("root/2").gameObject;
        m_leftArrow = transform.Find("root/3").gameObject;
        m_rightArrow = transform.Find("root/4").gameObject;

        m_upLeftPart = transform.Find("root/8").gameObject;
        m_upRightPart = transform.Find("root/5").gameObject;
        m_downLeftPart = transform.Find("root/7").gameObject;
        m_downRightPart = transform.Find("root/6").gameObject;
    }

    /// <summary>
    /// Checks only direct children and takes the first one whose name contains "head"
    /// (case-sensitive) and that has a SkinnedMeshRenderer; it returns that renderer's root bone.
    /// If no child matches, it returns obj itself and _isLockHead stays false. A null obj returns
    /// null.
    /// </summary>
    public GameObject TryLockHead(GameObject obj)
    {

        if (obj != null)
        {
            GameObject target = obj;
            _isLockHead = false;

            for (int i = 0; i < target.transform.childCount; i++)
            {
                if (target.transform.GetChild(i).name.Contains("head"))
                {
                    Transform child = target.transform.GetChild(i);
                    if (child.GetComponent<SkinnedMeshRenderer>() == null)
                        continue;
                    target = child.GetComponent<SkinnedMeshRenderer>().rootBone.gameObject;
                    _isLockHead = true;
                    break;
                }
            }

            return target;
        }
        else
            _isLockHead = false;

        return null;
    }

    public void Aim(FenreVio.Entity entity)
    {
        if (entity.gameObject == m_target)
            return;
        m_target = TryLockHead(entity.gameObject);
        if (m_target != null)
        {
            // The world position goes through the main camera's viewport, where x and y run from 0
            // to 1, and back out through the UI camera, so the marker lands over the target on
            // screen.
            Vector3 screenPos = LuaFramework.Util.GetMainCam().WorldToViewportPoint(m_target.transform.position);

            m_root.transform.position = UICamera.currentCamera.ViewportToWorldPoint(screenPos);
            // The local position is rebuilt with z set to 0 so the marker stays on the UI plane,
            // because the viewport z holds the distance from the main camera.
            if (!_isLockHead)
                m_root.transform.localPosition = new Vector3(m_root.transform.localPosition.x, m_root.transform.localPosition.y + 60, 0);
            else
                m_root.transform.localPosition = new Vector3(m_root.transform.localPosition.x, m_root.transform.localPosition.y, 0);
        }
        else
        {
            // Reached only when TryLockHead returned null, meaning entity.gameObject is null; the
            // entity's Position is used instead and the marker is lifted 60 units.
            Vector3 screenPos = LuaFramework.Util.GetMainCam().WorldToViewportPoint(entity.Position);

            m_root.transform.position = UICamera.currentCamera.ViewportToWorldPoint(screenPos);
            m_root.transform.localPosition = new Vector3(m_root.transform.localPosition.x, m_root.transform.localPosition.y + 60, 0);
        }
    } 
    /// <summary>
    /// Only stores the flag; it takes effect at the end of the next Refresh or RefreshPosition.
    /// </summary>
    public void Hide(bool value)
    {
        m_hide = value;
    }

    public void Refresh(float curHitRate)
    {
        // Without a UI camera or a target this returns early, so the marker keeps its last layout
        // and visibility.
        if (UICamera.currentCamera == null)
            return;
        if (m_target == null)
            return;
        RefreshPosition();

        // The spread grows with misses. A hit rate of 0.8 gives (1 - 0.8) * 150 = 30, so the
        // arrows sit at 30 + 15 = 45 and the corners at 30 * 0.5 + 20 = 35 on each axis. A rate of
        // 1 leaves them at 15 and 20.
        _mLength = (1 - curHitRate) * length_power;

        if (m_upArrow != null)
        {
            m_upArrow.transform.localPosition = new Vector3(m_upArrow.transform.localPosition.x, _mLength + offset, m_upArrow.transform.localPosition.z);
        }
        if (m_downArrow != null)
        {
            m_downArrow.transform.localPosition = new Vector3(m_downArrow.transform.localPosition.x, -_mLength - offset, m_downArrow.transform.localPosition.z);
        }
        if (m_leftArrow != null)
        {
            m_leftArrow.transform.localPosition = new Vector3(-_mLength - offset, m_leftArrow.transform.localPosition.y, m_leftArrow.transform.localPosition.z);
        }
        if (m_rightArrow != null)
        {
            m_rightArrow.transform.localPosition = new Vector3(_mLength + offset, m_rightArrow.transform.localPosition.y, m_rightArrow.transform.localPosition.z);
        }
        if (m_upLeftPart != null)
        {
            m_upLeftPart.transform.localPosition = new Vector3(-_mLength * angle_power - angle_offset, _mLength * angle_power + angle_offset, m_upLeftPart.transform.localPosition.z);
        }
        if (m_upRightPart != null)
        {
            m_upRightPart.transform.localPosition = new Vector3(_mLength * angle_power + angle_offset, _mLength * angle_power + angle_offset, m_upRightPart.transform.localPosition.z);
        }
        if (m_downLeftPart != null)
        {
            m_downLeftPart.transform.localPosition = new Vector3(-_mLength * angle_power - angle_offset, -_mLength * angle_power - angle_offset, m_downLeftPart.transform.localPosition.z);
        }
        if (m_downRightPart != null)
        {
            m_downRightPart.transform.localPosition = new Vector3(_mLength * angle_power + angle_offset, -_mLength * angle_power - angle_offset, m_downRightPart.transform.localPosition.z);
        }
        m_root.transform.gameObject.SetActive(!m_hide);
    }

    /// <summary>
    /// Same projection as Aim, applied to the stored target so the marker follows when the target
    /// or the camera moves.
    /// </summary>
    public void RefreshPosition()
    {
        if (UICamera.currentCamera == null)
            return;
        if (m_target == null)
            return;

        Vector3 screenPos = LuaFramework.Util.GetMainCam().WorldToViewportPoint(m_target.transform.position);

        m_root.transform.position = UICamera.currentCamera.ViewportToWorldPoint(screenPos);
        if (!_isLockHead)
            m_root.transform.localPosition = new Vector3(m_root.transform.localPosition.x, m_root.transform.localPosition.y + 60, 0);
        else
            m_root.transform.localPosition = new Vector3(m_root.transform.localPosition.x, m_root.transform.localPosition.y, 0);
        m_root.transform.gameObject.SetActive(!m_hide);
    }

    /// <summary>
    /// There are no null checks here, unlike in Refresh, so each of the eight parts must have a
    /// UISprite.
    /// </summary>
    public void SetColor(Color cl)
    {
        m_upArrow.GetComponent<UISprite>().color = cl;
        m_downArrow.GetComponent<UISprite>().color = cl;
        m_leftArrow.GetComponent<UISprite>().color = cl;
        m_rightArrow.GetComponent<UISprite>().color = cl;

        m_upLeftPart.GetComponent<UISprite>().color = cl;
        m_upRightPart.GetComponent<UISprite>().color = cl;
        m_downLeftPart.GetComponent<UISprite>().color = cl;
        m_downRightPart.GetComponent<UISprite>().color = cl;
    }

    /// <summary>
    /// The TweenScale on root is fetched on first use and kept. The reset runs before either
    /// branch, so every call with true starts the tween again from its beginning.
    /// </summary>
    public void Dance(bool flag)
    {
        if (m_tween == null)
            m_tween = m_root.transform.GetComponent<TweenScale>();

        m_tween.ResetToBeginning();

        if (flag)
        {
            m_tween.enabled = true;
            m_tween.PlayForward();
        }
        else
        {
            m_tween.enabled = false;
        }
    }
}
