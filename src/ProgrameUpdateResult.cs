///程序更新的结果
public enum ProgrameUpdateResult
{
	/// <summary>
	/// Only Skip makes the game quit; Latest and Failed both let it carry on.
	/// </summary>
	Latest,		//已是最新程序
	Failed,		//连不上更新服务器，用现有程序继续
	Skip,		//有新程序，要先安装它，游戏退出
}
