///入口脚本的状态
public static class EntryPointCache
{
	public static bool IsJustResumed()
	{
		// Needs GameEntry.Instance to be set before it is called.
		return GameEntry.Instance.Runtime.IsJustResumed;
	}
}
