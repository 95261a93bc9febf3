/*
 * Declares the entry points of the native library used for file access: setup and teardown, base
 * and backup directories, opening and closing package files, existence checks, reading a file into
 * native memory or onto disk, and a byte transform for responses. Paths sent as byte arrays carry
 * an explicit length, while those sent as string are marshalled as ANSI C strings. The only state
 * kept here is two counters.
 */
using System.Text;
using System.Runtime.InteropServices;

public static class AFileWrapper
{
	const string IMPORT_NAME = "AngelicaMobile";

	[DllImport(IMPORT_NAME)]
	public static extern bool exp_af_Initialize();

	[DllImport(IMPORT_NAME)]
	public static extern bool exp_af_Finalize();

	[DllImport(IMPORT_NAME)]
	public static extern bool exp_af_SetBaseDir([MarshalAs (UnmanagedType.LPStr)] string str);

	[DllImport(IMPORT_NAME)]
	public static extern bool exp_af_SetBackupBaseDir([MarshalAs (UnmanagedType.LPStr)] string str);

	/// <summary>
	/// Both counters start at zero, and none of the externs here update them, so whatever keeps
	/// them current must do it from managed code.
	/// </summary>
	public static uint m_totalReadSize = 0;
	public static uint m_totalReadCount = 0;

	/// <summary>
	/// The out pointer refers to native memory, not a managed array, so copy nLength bytes out of
	/// it before handing it to exp_af_ReleaseFileBuffer, the only export here that takes such a
	/// pointer back.
	/// </summary>
	[DllImport(IMPORT_NAME)]
	public static extern bool exp_af_ReadFileAllBytes(
		[MarshalAs (UnmanagedType.LPArray)] byte[] szPath,
		int nPathLen,
		out System.IntPtr pData,
		out int nLength);

	[DllImport(IMPORT_NAME)]
	public static extern int exp_af_ReadAndWriteToDisk(
		[MarshalAs (UnmanagedType.LPArray)] byte[] szPath,
		int nPathLen,
		out System.IntPtr pData,
		out int nLength,
		[MarshalAs (UnmanagedType.LPArray)] byte[] szSpecPath,
		int nSpecPathLen);

	[DllImport(IMPORT_NAME)]
	public static extern void exp_af_ReleaseFileBuffer(System.IntPtr pBuffer);

	[DllImport(IMPORT_NAME)]
	public static extern int exp_af_GetFileOffset(
		[MarshalAs (UnmanagedType.LPStr)] string file,
		[MarshalAs (UnmanagedType.LPStr)] StringBuilder pck,
		int len,
		out int isInner);

	[DllImport(IMPORT_NAME)]
	public static extern void exp_af_SetReadOnly(bool b);

	[DllImport(IMPORT_NAME)]
	public static extern void exp_af_SetKeepFullPath(bool b);

	[DllImport(IMPORT_NAME)]
	public static extern void exp_af_SetAlgorithmID(int id);

	[DllImport(IMPORT_NAME)]
	public static extern void exp_af_SetUnity3dLZMA(bool value);

	[DllImport(IMPORT_NAME)]
	public static extern bool exp_af_OpenFilePackage(
		[MarshalAs (UnmanagedType.LPArray)] byte[] szPckFile,
		int nPckFileLen,
		[MarshalAs (UnmanagedType.LPArray)] byte[] szFolder,
		int nFolderLen);

	[DllImport(IMPORT_NAME)]
	public static extern bool exp_af_OpenBackupFilePackage(
		[MarshalAs (UnmanagedType.LPArray)] byte[] szPckFile,
		int nPckFileLen,
		[MarshalAs (UnmanagedType.LPArray)] byte[] szFolder,
		int nFolderLen);

	[DllImport(IMPORT_NAME)]
	public static extern void exp_af_CloseAllFilePackages();

	[DllImport(IMPORT_NAME)]
	public static extern bool exp_af_IsFileExist([MarshalAs (UnmanagedType.LPStr)] string file);

	[DllImport(IMPORT_NAME)]
	public static extern bool encrypt_Response(
		[MarshalAs (UnmanagedType.LPArray)] byte[] byteSource,
		int SourceLen,
		[MarshalAs (UnmanagedType.LPArray)] byte[] byteDest,
		int outLen);
}
