using System.Text.Json.Nodes;

/// <summary>
/// Walks the members of a struct (or the tables of a pool) in file order.
/// </summary>
public struct DataPoolIterator
{
	private JsonObject _obj;
	private int _index;

	internal DataPoolIterator(JsonObject obj, int index)
	{
		_obj = obj;
		_index = index;
	}

	public static DataPoolIterator operator ++(DataPoolIterator it)
	{
		return new DataPoolIterator(it._obj, it._index + 1);
	}

	public static bool operator ==(DataPoolIterator a, DataPoolIterator b)
	{
		return a._obj == b._obj && a._index == b._index;
	}

	public static bool operator !=(DataPoolIterator a, DataPoolIterator b)
	{
		return !(a == b);
	}

	public DataPoolVariable ToVariable()
	{
		var member = _obj.GetAt(_index);
		return new DataPoolVariable(member.Key, member.Value);
	}

	public string VariableName()
	{
		return _obj.GetAt(_index).Key;
	}
}
