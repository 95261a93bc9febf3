using System.Text.Json.Nodes;

/// <summary>
/// Walks the elements of an array variable; each element keeps the array's name.
/// </summary>
public struct DataPoolElementIterator
{
	private string _name;
	private JsonArray _arr;
	private int _index;

	internal DataPoolElementIterator(string name, JsonArray arr, int index)
	{
		_name = name;
		_arr = arr;
		_index = index;
	}

	public DataPoolElementIterator Clone()
	{
		return this;
	}

	public static DataPoolElementIterator operator ++(DataPoolElementIterator it)
	{
		return new DataPoolElementIterator(it._name, it._arr, it._index + 1);
	}

	public static bool operator ==(DataPoolElementIterator a, DataPoolElementIterator b)
	{
		return a._arr == b._arr && a._index == b._index;
	}

	public static bool operator !=(DataPoolElementIterator a, DataPoolElementIterator b)
	{
		return !(a == b);
	}

	/// <summary>
	/// The distance between two positions in the same array.
	/// </summary>
	public static int operator -(DataPoolElementIterator a, DataPoolElementIterator b)
	{
		return a._index - b._index;
	}

	public DataPoolVariable ToVariable()
	{
		return new DataPoolVariable(_name, _arr[_index]);
	}

	public string VariableName()
	{
		return _name;
	}

	public DataPoolIterator begin()
	{
		return ToVariable().begin();
	}

	public DataPoolIterator end()
	{
		return ToVariable().end();
	}
}
