/// <summary>
/// Holds one static message-name string, test, whose value is "CS_TEST".
/// </summary>
public class GameEventMsg
{
	public static string test = "CS_TEST";
}
