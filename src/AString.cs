using System;
using System.Globalization;
using System.Text;

/// <summary>
/// Angelica byte string: the text held as bytes, one per Length, as the native side and the INI
/// files see it. Text turns into bytes through code page 936 (or UTF-8 when bAnsi is false).
/// </summary>
public class AString
{
	private byte[] _bytes;

	public AString(String s, Boolean bAnsi)
	{
		_bytes = (bAnsi ? AOTEncoding936.GetEncoding() : Encoding.UTF8).GetBytes(s);
	}

	/// <summary>
	/// A null array gives an empty string.
	/// </summary>
	public AString(Byte[] bytes) : this(bytes, 0, bytes == null ? 0 : bytes.Length)
	{
	}

	public AString(Byte[] bytes, Int32 start, Int32 length)
	{
		_bytes = new byte[length];
		if (length > 0) Array.Copy(bytes, start, _bytes, 0, length);
	}

	/// <summary>
	/// Shares the array instead of copying it.
	/// </summary>
	public static AString RefToBytes(Byte[] bytes)
	{
		var str = new AString(null, 0, 0);
		str._bytes = bytes;
		return str;
	}

	public static implicit operator AString(String s)
	{
		return new AString(s, true);
	}

	public static AString operator +(AString a, AString b)
	{
		var bytes = new byte[a.Length + b.Length];
		Array.Copy(a._bytes, bytes, a.Length);
		Array.Copy(b._bytes, 0, bytes, a.Length, b.Length);
		return RefToBytes(bytes);
	}

	public Byte[] AnsiStr
	{
		get { return _bytes; }
	}

	public Int32 Length
	{
		get { return _bytes.Length; }
	}

	public Byte this[Int32 index]
	{
		get { return _bytes[index]; }
	}

	/// <summary>
	/// Removes trailing whitespace and control bytes.
	/// </summary>
	public void TrimRight()
	{
		var len = _bytes.Length;
		while (len > 0 && _bytes[len - 1] <= ' ') len--;
		if (len != _bytes.Length) Array.Resize(ref _bytes, len);
	}

	/// <summary>
	/// ASCII letters compare without case; 0 means equal.
	/// </summary>
	public Int32 CompareNoCase(Byte[] other)
	{
		for (int i = 0; ; i++) {
			int a = i < _bytes.Length ? ToLower(_bytes[i]) : -1;
			int b = i < other.Length ? ToLower(other[i]) : -1;
			if (a != b) return a - b;
			if (a < 0) return 0;
		}
	}

	static int ToLower(byte c)
	{
		return c >= 'A' && c <= 'Z' ? c + ('a' - 'A') : c;
	}

	/// <summary>
	/// Like atoi: the leading integer after whitespace, or 0.
	/// </summary>
	public Int32 ToInt()
	{
		for (var s = LeadingNumber("+-0123456789"); s.Length > 0; s = s.Substring(0, s.Length - 1)) {
			Int32 value;
			if (Int32.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value)) return value;
		}
		return 0;
	}

	/// <summary>
	/// Like atof: the leading number after whitespace, or 0.
	/// </summary>
	public float ToFloat()
	{
		for (var s = LeadingNumber("+-0123456789.eE"); s.Length > 0; s = s.Substring(0, s.Length - 1)) {
			float value;
			if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return value;
		}
		return 0;
	}

	string LeadingNumber(string chars)
	{
		var s = ToString().TrimStart();
		int end = 0;
		while (end < s.Length && chars.IndexOf(s[end]) >= 0) end++;
		return s.Substring(0, end);
	}

	public override String ToString()
	{
		return AOTEncoding936.GetEncoding().GetString(_bytes);
	}
}
