using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// A named value in a DataPool. Member or index access that finds nothing gives an invalid
/// variable (never null), and reading an invalid or non-number variable gives 0 or "".
/// A variable that is not an array counts as an array of itself alone: GetLength() is 1 and
/// this[0] is itself.
/// </summary>
public class DataPoolVariable
{
	private string _name;
	private JsonNode _node;

	internal DataPoolVariable(string name, JsonNode node)
	{
		_name = name;
		_node = node;
	}

	public bool IsValid()
	{
		return _node != null;
	}

	public string VariableName()
	{
		return _name;
	}

	/// <summary>
	/// An array has the category of its first element; an empty one is a STRUCT.
	/// </summary>
	public DataPool.TypeCategory GetTypeCategory()
	{
		JsonNode node = IsDynamicArray() ? (_node.AsArray().Count > 0 ? _node[0] : null) : _node;
		if (!(node is JsonValue))
			return DataPool.TypeCategory.STRUCT;
		if (node.GetValueKind() != JsonValueKind.Number)
			return DataPool.TypeCategory.STRING;

		long value;
		if (!node.AsValue().TryGetValue(out value))
			return DataPool.TypeCategory.FLOAT;
		return value < 0 ? DataPool.TypeCategory.SDWORD : DataPool.TypeCategory.DWORD;
	}

	public bool IsDynamicArray()
	{
		return _node is JsonArray;
	}

	public int GetLength()
	{
		if (_node == null)
			return 0;
		return IsDynamicArray() ? _node.AsArray().Count : 1;
	}

	public DataPoolVariable this[int index]
	{
		get
		{
			JsonNode node = null;
			if (index >= 0 && index < GetLength())
				node = IsDynamicArray() ? _node[index] : _node;
			return new DataPoolVariable(_name, node);
		}
	}

	public DataPoolVariable this[string member]
	{
		get
		{
			JsonNode node = null;
			if (_node is JsonObject)
				_node.AsObject().TryGetPropertyValue(member, out node);
			return new DataPoolVariable(member, node);
		}
	}

	public DataPoolVariable MemberOf(string name)
	{
		return this[name];
	}

	public DataPoolIterator begin()
	{
		return new DataPoolIterator(_node as JsonObject, 0);
	}

	public DataPoolIterator end()
	{
		JsonObject obj = _node as JsonObject;
		return new DataPoolIterator(obj, obj == null ? 0 : obj.Count);
	}

	public DataPoolElementIterator array_begin()
	{
		return new DataPoolElementIterator(_name, _node as JsonArray, 0);
	}

	public DataPoolElementIterator array_end()
	{
		JsonArray arr = _node as JsonArray;
		return new DataPoolElementIterator(_name, arr, arr == null ? 0 : arr.Count);
	}

	public override string ToString()
	{
		if (!(_node is JsonValue))
			return string.Empty;
		return _node.GetValueKind() == JsonValueKind.String ? _node.GetValue<string>() : _node.ToJsonString();
	}

	public int ToInterger()
	{
		long l;
		double d;
		if (_node is JsonValue && _node.AsValue().TryGetValue(out l))
			return (int)l;
		if (_node is JsonValue && _node.AsValue().TryGetValue(out d))
			return (int)d;
		return 0;
	}

	public float ToFloat()
	{
		double d;
		if (_node is JsonValue && _node.AsValue().TryGetValue(out d))
			return (float)d;
		return 0;
	}

	/// <summary>
	/// Nothing to free: the variable only points into its pool's tree.
	/// </summary>
	public void Dispose()
	{
	}
}
