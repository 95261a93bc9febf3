namespace FenreVio
{
    /// <summary>
    /// One load strategy of an animation cluster, with the clip played while an async load runs.
    /// </summary>
    internal class AnimLoadStrategy
    {
        public LoadStrategy eStrategy;
        public string defalutAnim;
    }
}
