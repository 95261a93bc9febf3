///为什么不让屏幕关闭：每个原因一位
[System.Flags]
public enum StopScreenSleepReason
{
	/// <summary>
	/// Zero sets no bit, so it means no reason is held.
	/// </summary>
	None = 0,
	Patcher = 1 << 0,
}
