namespace FenreVio
{
    /// <summary>
    /// The resource waiters that belong to no scene object (the animation clip loader); Cancel stops
    /// their waits when a scene is cleared.
    /// </summary>
    public static class ResourcesWaiterHolder
    {
        public static void Cancel()
        {
            AnimationClipLoader.Instance.Reset();
        }
    }
}
