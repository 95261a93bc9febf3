// Stand-in for UnityEngine.Random: random values from System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random s_random = new System.Random();

        // A point inside the sphere of radius 1, uniformly spread.
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do
                {
                    v = new Vector3((float)s_random.NextDouble() * 2f - 1f, (float)s_random.NextDouble() * 2f - 1f, (float)s_random.NextDouble() * 2f - 1f);
                }
                while (v.sqrMagnitude > 1f);
                return v;
            }
        }
    }
}
