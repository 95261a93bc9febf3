///扩展包的信息：配置里的名字
public class ExpansionPackInfo
{
	/// <summary>
	/// The config's name attribute, or the pack id when that attribute is absent.
	/// </summary>
	public string name;
}
