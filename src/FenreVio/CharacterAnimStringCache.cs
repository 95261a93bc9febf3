using System.Collections.Generic;

namespace FenreVio
{
    /// <summary>
    /// Caches "{prefix}_{anim}" clip names so state changes don't build a new string each time; an
    /// empty prefix leaves the name as it is.
    /// </summary>
    public static class CharacterAnimStringCache
    {
        public static string BuildRealAnimName(string prefix, string anim)
        {
            if (string.IsNullOrEmpty(prefix))
                return anim;
            Dictionary<string, string> tmp;
            if (!s_cache.TryGetValue(prefix, out tmp))
            {
                tmp = new Dictionary<string, string>();
                s_cache.Add(prefix, tmp);
            }
            string real;
            if (!tmp.TryGetValue(anim, out real))
            {
                real = string.Format("{0}_{1}", prefix, anim);
                tmp.Add(anim, real);
            }
            return real;
        }

        private static Dictionary<string, Dictionary<string, string>> s_cache =
            new Dictionary<string, Dictionary<string, string>>();
    }
}
