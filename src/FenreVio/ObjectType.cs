namespace FenreVio
{
    /// <summary>
    /// Kinds of world entities. The value is also the entity's key in the object pool, so there are
    /// exactly 17 of them (0..16).
    /// </summary>
    public enum ObjectType
    {
        e_Player = 0,       //主角
        e_OtherPlayer,      //其他玩家
        e_Npc,
        e_Monster,
        e_Pet,
        e_Vehicle,          //载具
        e_dynamicObj,       //动态物件
        e_Build,            //建筑
        e_Pickup,           //拾取物
        e_DeadBox,          //尸体箱
        e_CutsceneTarget,   //过场摄像机目标
        e_SubObject,        //子物体
        e_Binder,
        e_Wall,
        e_Door,
        e_Board,
        e_Mine,
    }
}
