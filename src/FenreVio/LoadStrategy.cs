namespace FenreVio
{
    /// <summary>
    /// How a clip that is not cached yet is loaded on demand.
    /// </summary>
    public enum LoadStrategy
    {
        SyncLoad = 0,               //同步加载
        AyncLoadDefaultAnim = 1,    //异步加载，加载完成前播放默认动作
    }
}
