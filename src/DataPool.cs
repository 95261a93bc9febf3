using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// Angelica data pool, read from its JSON text form: an object is a STRUCT, an array a dynamic
/// array, a string a STRING, an integer a DWORD (an SDWORD when negative) and any other number a
/// FLOAT. The members of the top-level object are the pool's tables.
/// </summary>
public class DataPool
{
	/// <summary>
	/// Pools are only read, so ReadOnly is the one mode.
	/// </summary>
	public enum DataPoolLoad
	{
		ReadOnly,
	}

	public enum TypeCategory
	{
		STRING,
		FLOAT,
		DWORD,
		SDWORD,
		STRUCT,
	}

	private DataPoolVariable _root = new DataPoolVariable(null, null);
	private Dictionary<string, Dictionary<int, DataPoolVariable>> _keys = new Dictionary<string, Dictionary<int, DataPoolVariable>>();

	/// <summary>
	/// Reads a loose file; path is relative to the data folder, e.g. "/../DataPool/version.dpc".
	/// </summary>
	public bool Load(string path, DataPoolLoad mode)
	{
		string file = Application.dataPath + "/" + path;
		return File.Exists(file) && Parse(File.ReadAllBytes(file));
	}

	/// <summary>
	/// Reads through the package file system, e.g. "DataPool\\version.dpc".
	/// </summary>
	public bool LoadFromPackage(string path, DataPoolLoad mode)
	{
		var file = new AFileImage();
		if (!file.Open(new AString(path, true), false)) return false;

		bool ok = Parse(file.GetBuffer());
		file.Close();
		return ok;
	}

	bool Parse(byte[] text)
	{
		try
		{
			_root = new DataPoolVariable(null, JsonNode.Parse(text) as JsonObject);
		}
		catch (JsonException)
		{
			return false;
		}
		return _root.IsValid();
	}

	public void Release()
	{
		_root = new DataPoolVariable(null, null);
		_keys.Clear();
	}

	public DataPoolIterator begin()
	{
		return _root.begin();
	}

	public DataPoolIterator end()
	{
		return _root.end();
	}

	/// <summary>
	/// expr is like "table.member[4].member": names joined by dots, each followed by any number of
	/// [index]. A missing part gives an invalid variable.
	/// </summary>
	public DataPoolVariable Query(string expr)
	{
		DataPoolVariable v = _root;
		foreach (string part in expr.Split('.'))
		{
			string[] fields = part.Split('[');
			v = v[fields[0]];
			for (int i = 1; i < fields.Length; i++)
				v = v[int.Parse(fields[i].TrimEnd(']'))];
		}
		return v;
	}

	/// <summary>
	/// Indexes the elements of the table named template by their member key, under the group type
	/// that FindByKey searches. With a repeated key the first element wins.
	/// </summary>
	public void SetKeyOfArray(string type, string template, string key)
	{
		Dictionary<int, DataPoolVariable> index;
		if (!_keys.TryGetValue(type, out index))
			_keys[type] = index = new Dictionary<int, DataPoolVariable>();

		DataPoolVariable table = _root[template];
		for (int i = 0; i < table.GetLength(); i++)
			index.TryAdd(table[i][key].ToInterger(), table[i]);
	}

	/// <summary>
	/// Null when no table set for the group has an element with that key.
	/// </summary>
	public DataPoolVariable FindByKey(string type, int id)
	{
		Dictionary<int, DataPoolVariable> index;
		DataPoolVariable v;
		if (_keys.TryGetValue(type, out index) && index.TryGetValue(id, out v))
			return v;
		return null;
	}
}
