using System.Text;

/// <summary>
/// Code page 936 (GBK), the engine's ANSI code page, for the places where
/// Encoding.GetEncoding(936) cannot be asked directly. The runtime's code-page provider does the work.
/// </summary>
public static class AOTEncoding936
{
	static readonly Encoding s_encoding = Load();

	static Encoding Load()
	{
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		return Encoding.GetEncoding(936);
	}

	public static Encoding GetEncoding()
	{
		return s_encoding;
	}
}
