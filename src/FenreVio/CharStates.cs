namespace FenreVio
{
    public enum CharStates
    {
        e_standStill = 0,   //站立
        e_moving,           //移动
        e_death,            //死亡
    }
}
