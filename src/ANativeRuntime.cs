/*
 * Init prepares the native library and then registers two managed callbacks through which native
 * code converts text between UTF-16 characters and multibyte bytes in a given code page. Both
 * callbacks follow a two-call protocol: a zero output pointer asks for the needed size, and a real
 * buffer receives the converted data, or -1 comes back if the buffer is too small.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Text;
using AOT;


public static class ANativeRuntime
{
	public delegate int Delegate_wcstombs_converter(int codePage, System.IntPtr inStr, int inLen, System.IntPtr outBuffer, int outSize);
	public delegate int Delegate_mbstowcs_converter(int codePage, System.IntPtr inStr, int inLen, System.IntPtr outBuffer, int outSize);

	/// <summary>
	/// Keep the callbacks handed to native code alive.
	/// </summary>
	private static ANativeRuntime.Delegate_wcstombs_converter s_wcsToMbsConverter;
	private static ANativeRuntime.Delegate_mbstowcs_converter s_mbsToWcsConverter;

	#region [PInvoke]
	private const string IMPORT_NAME = "AngelicaMobile";

	[DllImport(IMPORT_NAME)]
	static extern void setupAssetFILEWrapper();

	[DllImport(IMPORT_NAME)]
	public static extern void exp_init_encodingConverter(
		ANativeRuntime.Delegate_wcstombs_converter wc2as,
		ANativeRuntime.Delegate_mbstowcs_converter as2wc);
	#endregion

	#region [Public functions]
	public static void Init()
	{
		ANativeRuntime.setupAssetFILEWrapper();

		InitEncodingConvertor();
	}
	#endregion

	#region [Misc functions]
	static void InitEncodingConvertor()
	{
		s_wcsToMbsConverter = ANativeRuntime.WcsToMbsConverter;
		s_mbsToWcsConverter = ANativeRuntime.MbsToWcsConverter;
		ANativeRuntime.exp_init_encodingConverter(
			s_wcsToMbsConverter,
			s_mbsToWcsConverter
			);
	}

	#region [Character encoding converter]
	// wcs -> mbs
	[AOT.MonoPInvokeCallback(typeof(ANativeRuntime.Delegate_wcstombs_converter))]
	static int WcsToMbsConverter(int codePage, System.IntPtr inStr, int inLen, System.IntPtr outBuffer, int outSize)
	{
		// inLen counts UTF-16 chars, so the copy reads 2*inLen bytes. Code page 936 uses
		// AOTEncoding936, and any other code page goes to Encoding.GetEncoding.
		var inChars = new char[inLen];
		Marshal.Copy(inStr, inChars, 0, inChars.Length);

		System.Text.Encoding encode;
		if (codePage == 936) {
			encode = AOTEncoding936.GetEncoding();
		} else {
			encode = System.Text.Encoding.GetEncoding(codePage);
		}

		if (outBuffer == System.IntPtr.Zero) {
			return encode.GetByteCount(inChars);
		} else {
			var outBytes = encode.GetBytes(inChars);
			// When the buffer is too small, nothing is copied. Here outSize is in bytes; in
			// MbsToWcsConverter it is in chars.
			if (outBytes.Length > outSize) return -1;

			Marshal.Copy(outBytes, 0, outBuffer, outBytes.Length);

			return outBytes.Length;
		}
	}

	// mbs -> wcs
	[AOT.MonoPInvokeCallback(typeof(ANativeRuntime.Delegate_mbstowcs_converter))]
	static int MbsToWcsConverter(int codePage, System.IntPtr inStr, int inLen, System.IntPtr outBuffer, int outSize)
	{
		// Here inLen is a byte count; e.g. 4 input bytes that decode to 2 chars make a size query
		// return 2.
		var inBytes = new byte[inLen];
		Marshal.Copy(inStr, inBytes, 0, inBytes.Length);

		System.Text.Encoding encode;
		if (codePage == 936) {
			encode = AOTEncoding936.GetEncoding();
		} else {
			encode = System.Text.Encoding.GetEncoding(codePage);
		}

		if (outBuffer == System.IntPtr.Zero) {
			return encode.GetCharCount(inBytes);
		} else {
			var outChars = encode.GetChars(inBytes);
			if (outChars.Length > outSize) return -1;

			Marshal.Copy(outChars, 0, outBuffer, outChars.Length);

			return outChars.Length;
		}
	}
	#endregion
	#endregion
}
