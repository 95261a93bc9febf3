// Stand-in for UnityEngine.Input and KeyCode: the keys, mouse buttons and axes are a state that the host
// or a test sets (SetKey, SetAxis). A key set down counts as just pressed (GetKeyDown) until the end of
// the next frame that runs.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftShift, RightShift, LeftControl, RightControl,
        Mouse0, Mouse1, Mouse2,
    }

    public static class Input
    {
        // Each key that is down, with the last frame in which it counts as just pressed.
        static readonly Dictionary<KeyCode, int> s_down = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        public static void SetKey(KeyCode key, bool down)
        {
            if (!down)
                s_down.Remove(key);
            else if (!s_down.ContainsKey(key))
                s_down[key] = Time.frameCount + 1;
        }

        public static void SetAxis(string axisName, float value)
        {
            s_axes[axisName] = value;
        }

        public static bool GetKey(KeyCode key)
        {
            return s_down.ContainsKey(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            int last;
            return s_down.TryGetValue(key, out last) && Time.frameCount <= last;
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static float GetAxis(string axisName)
        {
            float v;
            s_axes.TryGetValue(axisName, out v);
            return v;
        }
    }
}
