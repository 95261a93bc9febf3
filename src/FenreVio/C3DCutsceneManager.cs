/*
 * Singleton that runs a cutscene camera in place of the main one. Play turns off CMainCamera,
 * saves and stops the ambient sound, and creates the cutscene target object;
 * SetCutsceneCameraTarget then moves the target flag and the audio listener from the player
 * character to that object. The camera move, rotate and fov methods forward to mTarget and do
 * nothing until Play has created it. Stop undoes Play: it drops the target flag if it was moved,
 * destroys cutscene objects, re-enables the main camera and restores saved audio. When the target
 * was moved, it also gives the target and the listener back to the player character.
 */
using UnityEngine;
using LuaInterface;

namespace FenreVio
{
    public class C3DCutsceneManager : Singleton<C3DCutsceneManager>
    {
        private C3DCutsceneTargetObj mTarget = null;
        private bool mIsPlaying = false;
        private string mSceneBGM = string.Empty;
        private string mSceneAMB = string.Empty;
        /// <summary>
        /// Set by SetCutsceneCameraTarget and cleared at the end of Stop; Stop hands the target and
        /// listener back to the player only when it is set.
        /// </summary>
        private bool isChangeTarget = false;

        private Camera mCustsceneCamera;
        public bool IsPlaying
        {
            get { return mIsPlaying; }
        }

        public C3DCutsceneManager()
        {
        }

        public void Play()
        {
            CMainCamera.instance.enabled = false;

            mSceneAMB = AudioManager.Instance.AMBName;
            AudioManager.Instance.StopAmb();

            CreateCamera();

            mIsPlaying = true;
        }

        /// <summary>
        /// When there is no player character it returns before touching the target, so
        /// isChangeTarget stays false.
        /// </summary>
        public void SetCutsceneCameraTarget()
        {
            C3DCharacter character = MainPlayerController.Instance.GetChar();
            if (null == character)
                return;

            character.SetTarget(false);
            if (mTarget != null)
            {
                mTarget.SetTarget(true);
                AudioManager.Instance.SetLinster(mTarget.gameObject);
            }
            isChangeTarget = true;
        }

        public void Stop()
        {
            if (isChangeTarget && mTarget != null)
                mTarget.SetTarget(false);

            C3DObjectManager.Instance.DestoryCutsceneObj();
            mIsPlaying = false;

            CMainCamera.instance.enabled = true;


            if (!string.IsNullOrEmpty(mSceneBGM))
            {
                AudioManager.Instance.PlayBGM(mSceneBGM);
                mSceneBGM = string.Empty;
            }
            // Whatever ambient sound is playing is stopped before the saved one, if any, is
            // started again.
            AudioManager.Instance.StopAmb();
            if (!string.IsNullOrEmpty(mSceneAMB))
            {
                AudioManager.Instance.PlayAmb(mSceneAMB);
                mSceneAMB = string.Empty;

            }
            if (isChangeTarget)
            {
                C3DCharacter character = MainPlayerController.Instance.GetChar();
                // With no player character the listener is cleared instead of being reattached.
                if (null == character)
                {
                    AudioManager.Instance.SetLinster(null);
                    return;
                }
                character.SetTarget(true);
                character.UpdateSceneNode();
               
                AudioManager.Instance.SetLinster(character.gameObject);
            }
            isChangeTarget = false;
        }
        /// <summary>
        /// NoToLua keeps this method out of the Lua bindings.
        /// </summary>
        [NoToLua]
        public void CreateCamera()
        {
            mTarget = C3DObjectManager.Instance.CreateCutsceneTarget(0, Vector3.zero, 0, true, "CutsceneCamera");
        }

        public void CameraSmootMove(Vector3 toPosition, float time)
        {
            if (mTarget == null)
                return;
            mTarget.CameraSmootMove(toPosition, time);
        }

        public void CameraSmootMove(Vector3 fromPos, Vector3 toPos, float time)
        {
            if (mTarget == null)
                return;
            mTarget.CameraSmootMove(fromPos, toPos, time);
        }

        public void CameraSmootRotate(Vector3 toRotate, float time)
        {
            if (mTarget == null)
                return;
            mTarget.CameraSmootRotate(toRotate, time);
        }

        public void CameraSmootRotate(Vector3 fromRotate, Vector3 toRotate, float time)
        {
            if (mTarget == null)
                return;
            mTarget.CameraSmootRotate(fromRotate, toRotate, time);
        }

        public void CameraMove(Vector3 offset)
        {
            if (mTarget == null)
                return;
            mTarget.CameraMove(offset);
        }

        public void CameraRotate(Vector3 offset)
        {
            if (mTarget == null)
                return;
            mTarget.CameraRotate(offset);
        }

        public void CameraFov(float fov)
        {
            if (mTarget == null)
                return;
            mTarget.CameraFov(fov);
        }
    }
}
