using System;

///主角升级的事件参数
public class GameEvent_HostPlayerLevelup : EventArgs
{
}
