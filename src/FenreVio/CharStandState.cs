namespace FenreVio
{
    /// <summary>
    /// Stance. The value of each stance other than standing and riding is also its idle clip in
    /// StateAnimNames.
    /// </summary>
    public enum CharStandState
    {
        e_standing = 0,     //站立
        e_ride,             //骑乘
        e_supine,           //仰卧
        e_prone,            //匍匐
        e_prowl,            //潜行
    }
}
