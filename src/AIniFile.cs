/*
 * Holds an INI document as an ordered list of sections, each with ordered key/value pairs. Comment
 * lines are kept as sections flagged IsComment, so saving writes them back in place. Open reads
 * the whole file, splits it into lines and parses each one, with _curSect tracking the section
 * that new keys join. The getters return defaults until a successful parse sets _isOpened. The
 * writers create missing sections and keys at the end of the list, and Save writes everything back
 * in list order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Text;

public class AIniFile
{
	public class s_KEY
	{
		public AString Key;
		public AString Value;
	}
	public class s_SECTION
	{
		public bool IsComment;
		public AString Name;
		public List<s_KEY> Keys = new List<s_KEY>();
	}


	protected bool _isOpened;
	protected s_SECTION _curSect;
	protected List<s_SECTION> _sects;

	public AIniFile()
	{
		_isOpened = false;
		_curSect = null;
		_sects = new List<s_SECTION>();
	}

	~AIniFile()
	{
		if (_isOpened) Close();
	}

	/// <summary>
	/// Opens the file through AFileImage and closes it on every path, so only the parsed data
	/// remains afterwards.
	/// </summary>
	public Boolean Open(Byte[] szFile)
	{
		var file = new AFileImage();
		if (!file.Open(szFile, true)) {
			file.Close();
			return false;
		}

		if (!Open(file)) {
			file.Close();
			return false;
		}

		file.Close();
		return true;
	}

	public Boolean Open(AFileImage file)
	{
		// A second Open without Close is refused. An empty or short-read file returns true but
		// leaves _isOpened false, so every getter then returns its default.
		if (_isOpened) return false;

		var fileLen = (UInt32)file.GetFileLength();
		if (fileLen == 0) return true;

		var buffer = new Byte[fileLen];
		if (buffer == null) return true;
		Int32 readLen;
		if (!file.Read(buffer, 0, (Int32)fileLen, out readLen) || readLen != fileLen) {
			buffer = null;
			return true;
		}

		_curSect = null;
		if (!ParseFile(buffer, fileLen)) {
		}

		buffer = null;
		_isOpened = true;
		return true;
	}

	/// <summary>
	/// Resets to the unopened state so Open can be called again; the finalizer also calls this.
	/// </summary>
	public void Close()
	{
		for (int i = 0; i < _sects.Count; i++) {
			s_SECTION sect = _sects[i];

			for (int j = 0; j < sect.Keys.Count; j++) {
				sect.Keys[j] = null;
			}

			_sects[i] = null;
		}

		_sects.Clear();
		_isOpened = false;
	}

	public Boolean Save(String szFile)
	{
		// FileMode.Truncate requires the file to exist and empties it. The writer then appends to
		// the emptied file, using the same encoding that decodes comment bytes below.
		var fileStream = new FileStream(szFile, FileMode.Truncate, FileAccess.Write, FileShare.Write);
		if (fileStream == null) return false;

		fileStream.Close();
		var writer = new StreamWriter(szFile, true, AOTEncoding936.GetEncoding());

		int i, j;
		string line;
		var encoding = AOTEncoding936.GetEncoding();
		for (i = 0; i < _sects.Count; i++) {
			s_SECTION sect = _sects[i];
			if (sect.IsComment) {
				writer.WriteLine(encoding.GetString(sect.Name.AnsiStr));
				continue;
			} else {
				line = "[" + sect.Name.ToString() + "]";
				writer.WriteLine(line);

				for (j = 0; j < sect.Keys.Count; j++) {
					s_KEY key = sect.Keys[j];
					line = key.Key.ToString() + " = " + key.Value.ToString();
					writer.WriteLine(line);
				}

				// A bare '\n' after each section's keys separates it from the next section.
				writer.Write('\n');
			}
		}

		writer.Close();
		return true;
	}

	/// <summary>
	/// Writes raw bytes to a caller-owned AFile and leaves it open; the layout matches
	/// Save(String).
	/// </summary>
	public Boolean Save(AFile pFile)
	{
		int i, j;
		AString line;
		var nextLine = new AString("\n", true);

		for (i = 0; i < _sects.Count; i++) {
			var pSection = _sects[i];
			if (pSection.IsComment) {
				line = pSection.Name + "\n";
				pFile.Write(line.AnsiStr, 0, line.Length);
				continue;
			}

			line = "[" + pSection.Name + "]\n";
			pFile.Write(line.AnsiStr, 0, line.Length);

			for (j = 0; j < pSection.Keys.Count; j++) {
				var pKey = pSection.Keys[j];
				line = pKey.Key + " = " + pKey.Value + "\n";
				pFile.Write(line.AnsiStr, 0, line.Length);
			}

			pFile.Write(nextLine.AnsiStr, 0, nextLine.Length);
		}

		return true;
	}

	public Int32 GetValueAsInt(Byte[] szSect, Byte[] szKey, Int32 iDefault)
	{
		if (!_isOpened) return iDefault;

		var pValue = SearchValue(szSect, szKey);
		if (pValue != null) return pValue.ToInt();

		return iDefault;
	}

	public AString GetValueAsString(Byte[] szSect, Byte[] szKey, Byte[] szDefault = null)
	{
		if (!_isOpened) return new AString(szDefault);

		// Returns the stored AString instance itself, so changing it changes the document.
		var pValue = SearchValue(szSect, szKey);
		if (pValue != null) return pValue;

		return new AString(szDefault);
	}

	public float GetValueAsFloat(Byte[] szSect, Byte[] szKey, float fDefault)
	{
		if (!_isOpened) return fDefault;

		var value = SearchValue(szSect, szKey);
		if (value != null) return value.ToFloat();

		return fDefault;
	}

	public Boolean WriteIntValue(Byte[] szSect, Byte[] szKey, Int32 iValue)
	{
		// Values written before a successful Open stay invisible to the getters, because they
		// check _isOpened first.
		var pKey = GetKey(szSect, szKey);
		if (pKey == null) return false;

		pKey.Value = new AString(iValue.ToString(CultureInfo.InvariantCulture), true);

		return true;
	}

	public Boolean WriteStringValue(Byte[] szSect, Byte[] szKey, Byte[] szValue)
	{
		var pKey = GetKey(szSect, szKey);
		if (pKey == null) return false;

		pKey.Value = AString.RefToBytes(szValue);

		return true;
	}

	public Boolean WriteFloatValue(Byte[] szSect, Byte[] szKey, float fValue)
	{
		var pKey = GetKey(szSect, szKey);
		if (pKey == null) return false;

		// Invariant culture keeps the text independent of the device locale, e.g. 1.5f is written
		// as "1.5" and never "1,5".
		pKey.Value = new AString(fValue.ToString(CultureInfo.InvariantCulture), true);

		return true;
	}

	public Boolean GetValueAsIntArray(Byte[] szSect, Byte[] szKey, Int32 iNumInt, Int32[] pBuf)
	{
		if (!_isOpened) return false;

		var value = SearchValue(szSect, szKey);
		if (value == null) return false;

		// Commas and any byte up to ' ' separate items. For "10, 20,30" with iNumInt 3 this fills
		// 10, 20, 30; with iNumInt 4 it returns false after filling the first three. pBuf must
		// hold at least iNumInt entries.
		int cur = 0, end = cur + value.Length;
		for (int i = 0; i < iNumInt; i++) {
			for (; cur < end && (value[cur] <= ' ' || value[cur] == ','); cur++) {
			}
			if (cur >= end) return false;

			var begin = cur;
			for (; cur < end && (value[cur] > ' ' && value[cur] != ','); cur++) {
			}

			var elem = new AString(value.AnsiStr, begin, cur - begin);
			pBuf[i] = elem.ToInt();
		}

		return true;
	}

	public Boolean GetValueAsFloatArray(Byte[] szSect, Byte[] szKey, Int32 iNumFloat, float[] pBuf)
	{
		if (!_isOpened) return false;

		var value = SearchValue(szSect, szKey);
		if (value == null) return false;

		int cur = 0, end = cur + value.Length;
		for (int i = 0; i < iNumFloat; i++) {
			for (; cur < end && (value[cur] <= ' ' || value[cur] == ','); cur++) {
			}
			if (cur >= end) return false;

			var begin = cur;
			for (; cur < end && (value[cur] > ' ' && value[cur] != ','); cur++) {
			}
			var elem = new AString(value.AnsiStr, begin, cur - begin);
			pBuf[i] = elem.ToFloat();
		}

		return true;
	}

	/// <summary>
	/// Reads four ints in the order left, top, right, bottom.
	/// </summary>
	public Boolean GetValueAsIntRect(Byte[] szSect, Byte[] szKey, ref ARectI pRect)
	{
		var buffer = new Int32[4];
		if (!GetValueAsIntArray(szSect, szKey, 4, buffer)) return false;

		pRect.SetRect(buffer[0], buffer[1], buffer[2], buffer[3]);

		return true;
	}

	public Boolean GetValueAsBoolean(Byte[] szSect, Byte[] szKey, Boolean bDefault)
	{
		// Zero reads as false and any other int as true; the default goes through as 1 or 0.
		return GetValueAsInt(szSect, szKey, bDefault ? 1 : 0) != 0;
	}

	protected Boolean ParseFile(Byte[] buf, UInt32 length)
	{
		var pLine = buf;
		UInt32 lineLen;
		UInt32 curIdx = 0;

		while (true) {
			// Each line includes its trailing '\n'. For example, "a\nb" (3 bytes) yields lengths 2
			// and 1, and then 0 ends the loop.
			lineLen = GetLineLength(pLine, curIdx, length);
			if (lineLen == 0) break;

			ParseLine(pLine, curIdx, curIdx + lineLen);

			curIdx += lineLen;
		}

		return true;
	}

	protected UInt32 GetLineLength(Byte[] pLine, UInt32 curIndex, UInt32 endIndex)
	{
		UInt32 length = 0;

		for (; curIndex < endIndex && pLine[curIndex] != '\n'; curIndex++) {
			++length;
		}
		if (curIndex < endIndex && pLine[curIndex] == '\n') ++length;

		return length;
	}

	protected void ParseLine(Byte[] pLine, UInt32 startIndex, UInt32 endIndex)
	{
		var cur = startIndex;
		var begin = cur;

		// Leading bytes up to ' ', including tabs and '\r', are skipped, so blank lines add
		// nothing.
		for (; cur < endIndex && pLine[cur] <= ' '; cur++) {
		}
		if (cur >= endIndex) return;

		AString szDupValue;
		// A line starting with ';' is kept whole as a comment section so Save can write it back.
		if (pLine[cur] == ';') {
			begin = cur;
			for (; cur < endIndex && pLine[cur] != '\n'; cur++) {
			}
			szDupValue = new AString(pLine, (int)begin, (int)cur - (int)begin);
			szDupValue.TrimRight();
			AddSection(true, szDupValue);
			return;
		}

		if (pLine[cur] == '[') {
			// Text after ']' is ignored, and a '[' line with no ']' is dropped without changing
			// _curSect.
			begin = cur = cur + 1;
			for (; cur < endIndex && pLine[cur] != ']'; cur++) {
			}
			if (cur >= endIndex) return;

			szDupValue = new AString(pLine, (int)begin, (int)cur - (int)begin);
			szDupValue.TrimRight();
			_curSect = AddSection(false, szDupValue);
			return;
		}

		// Key lines that come before the first section header are dropped.
		if (_curSect == null) return;

		begin = cur;
		// Only the first '=' splits the line, so "a = b=c" gives key "a" and value "b=c". A line
		// with no '=' is dropped.
		for (; cur < endIndex && pLine[cur] != '='; cur++) {
		}
		if (cur >= endIndex || pLine[cur] != '=') return;

		szDupValue = new AString(pLine, (int)begin, (int)cur - (int)begin);
		szDupValue.TrimRight();

		var key = CreateKey(szDupValue);
		key.Key = szDupValue;
		// A key whose value is empty after skipping blanks and commas is not added.
		if (!ParseValue(key, pLine, cur + 1, endIndex)) {
			key = null;
		} else {
			_curSect.Keys.Add(key);
		}
	}

	protected Boolean ParseValue(s_KEY pKey, Byte[] pBuf, UInt32 startIndex, UInt32 endIndex)
	{
		var cur = startIndex;

		for (; cur < endIndex && (pBuf[cur] <= ' ' || pBuf[cur] == ','); cur++) {
		}
		if (cur >= endIndex) return false;

		// The value runs to the end of the line, so a trailing ';' comment stays part of it;
		// trailing bytes such as the newline are left to TrimRight.
		pKey.Value = new AString(pBuf, (int)cur, (int)(endIndex - cur));
		pKey.Value.TrimRight();

		return true;
	}

	protected s_SECTION AddSection(Boolean bComment, AString strName)
	{
		var newSect = new s_SECTION();
		if (newSect == null) return null;

		newSect.IsComment = bComment;
		newSect.Name = strName;
		_sects.Add(newSect);
		return newSect;
	}

	protected s_KEY CreateKey(AString strKey)
	{
		var newKey = new s_KEY();
		if (newKey == null) return null;

		newKey.Key = strKey;
		return newKey;
	}

	protected AString SearchValue(Byte[] szSect, Byte[] szKey)
	{
		// Section names are compared with CompareNoCase. Every section with a matching name is
		// searched in list order, and the first matching key wins, so later duplicates are
		// shadowed.
		for (int i = 0; i < _sects.Count; i++) {
			var sect = _sects[i];
			if (sect.IsComment) continue;
			if (sect.Name.CompareNoCase(szSect) != 0) continue;

			for (int j = 0; j < sect.Keys.Count; j++) {
				var key = sect.Keys[j];
				if (key.Key.CompareNoCase(szKey) != 0) continue;
				return key.Value;
			}
		}

		return null;
	}

	protected s_SECTION SearchSection(Byte[] szSect)
	{
		// Unlike SearchValue, this returns only the first section with the name, so writers always
		// target that one.
		for (int i = 0; i < _sects.Count; i++) {
			var sect = _sects[i];
			if (sect.IsComment) continue;
			if (sect.Name.CompareNoCase(szSect) == 0) return sect;
		}
		return null;
	}

	s_KEY SearchKey(s_SECTION pSection, Byte[] szKey)
	{
		for (int i = 0; i < pSection.Keys.Count; i++) {
			var key = pSection.Keys[i];
			if (key.Key.CompareNoCase(szKey) == 0) return key;
		}

		return null;
	}

	s_KEY GetKey(Byte[] szSect, Byte[] szKey)
	{
		// A missing section is appended at the end of the list, after any comments, and a missing
		// key is appended at the end of its section.
		var sect = SearchSection(szSect);
		if (sect == null) {
			var name = new AString(szSect);
			sect = AddSection(false, name);
		}

		var key = SearchKey(sect, szKey);
		if (key == null) {
			key = CreateKey(new AString(szKey));
			sect.Keys.Add(key);
		}

		return key;
	}
}
