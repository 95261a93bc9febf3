namespace FenreVio
{
    /// <summary>
    /// Kind of delayed task; the value is its key in the task pool.
    /// </summary>
    public enum TaskType
    {
        noparam = 0,
    }
}
