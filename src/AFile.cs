using System;
using System.IO;

/// <summary>
/// Angelica file opened for writing on disk.
/// </summary>
public class AFile
{
	private FileStream _stream;

	/// <summary>
	/// Creates the file, or empties it when it exists.
	/// </summary>
	public Boolean Open(String szFullPath)
	{
		_stream = new FileStream(szFullPath, FileMode.Create, FileAccess.Write);
		return true;
	}

	public Boolean Write(Byte[] buf, Int32 offset, Int32 count)
	{
		_stream.Write(buf, offset, count);
		return true;
	}

	public void Close()
	{
		if (_stream != null) _stream.Close();
		_stream = null;
	}
}
