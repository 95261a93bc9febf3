///扩展包的状态
public enum ExpansionPackStateType
{
	Unknown,		//配置里没有这个包
	NotDownloaded,
	/// <summary>
	/// Only while this run's Download is going; it is not kept across starts.
	/// </summary>
	Downloading,
	Downloaded,		//已下载，下次启动时安装
	Installed,
}
