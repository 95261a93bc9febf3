/// <summary>
/// Sets up crash reporting and adds extra info to the reports.
/// </summary>
public class BuglyTest
{
	public static void InitBuglySDK()
	{
		BuglyAgent.EnableExceptionHandler();
	}

	public static void AddExtraInfo(string extraInfo)
	{
		BuglyAgent.AddExtraInfo(extraInfo);
	}
}
