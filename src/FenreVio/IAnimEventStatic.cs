namespace FenreVio
{
    /// <summary>
    /// One event of a clip's event table: what fires CreateTime seconds into the clip, and whether
    /// its path has area-group variants.
    /// </summary>
    public interface IAnimEventStatic
    {
        float CreateTime { get; }
        bool GrpFlag { get; }
    }
}
