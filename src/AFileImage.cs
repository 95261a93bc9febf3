using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Angelica file read whole into memory through the native package file system (AFileWrapper):
/// package entries first, then loose files under the base folder.
/// </summary>
public class AFileImage
{
	private Byte[] _buffer;
	private Int32 _pos;

	/// <summary>
	/// The image always holds the whole file in managed memory, so bTempMem changes nothing.
	/// </summary>
	public Boolean Open(Byte[] szPath, Boolean bTempMem)
	{
		IntPtr data;
		Int32 length;
		if (!AFileWrapper.exp_af_ReadFileAllBytes(szPath, szPath.Length, out data, out length)) return false;

		_buffer = new Byte[length];
		Marshal.Copy(data, _buffer, 0, length);
		AFileWrapper.exp_af_ReleaseFileBuffer(data);
		_pos = 0;
		return true;
	}

	public Boolean Open(AString szPath, Boolean bTempMem)
	{
		return Open(szPath.AnsiStr, bTempMem);
	}

	public void Close()
	{
		_buffer = null;
	}

	public Int64 GetFileLength()
	{
		return _buffer.Length;
	}

	/// <summary>
	/// Reads from the current position; false once the end has been reached.
	/// </summary>
	public Boolean Read(Byte[] buffer, Int32 offset, Int32 count, out Int32 readLen)
	{
		readLen = Math.Min(count, _buffer.Length - _pos);
		if (readLen <= 0 && count > 0) return false;

		Array.Copy(_buffer, _pos, buffer, offset, readLen);
		_pos += readLen;
		return true;
	}

	public Byte[] GetBuffer()
	{
		return _buffer;
	}

	public Stream GetStream()
	{
		return new MemoryStream(_buffer, false);
	}
}
