namespace FenreVio
{
    /// <summary>
    /// Keeps the affectors acting on the scene; a scene clear drops them. No affector is made in
    /// this code, so there is nothing to drop yet.
    /// </summary>
    public class AffectorManager : Singleton<AffectorManager>
    {
        public void ClearAll()
        {
        }
    }
}
