/*
 * Validates an Android OBB expansion file at startup and builds a lookup table of the files packed
 * inside it. Start gets the OBB folder from the Unity activity and checks two things: the
 * big-endian length in the first four bytes must equal the file size, and the last four bytes must
 * match EndTag. It then calls ParseObbFile to read the entry table. Any failure sets obbhasError,
 * and Update then shows ObbCheckFailedMsg once. GetEntry serves lookups from the static table that
 * the parse fills.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class ObbPathUtility
{
	/// <summary>
	/// Guards Update so that the failure message is activated only once.
	/// </summary>
	private bool isShowMsgBox;
	private bool obbhasError;
	public GameObject ObbCheckFailedMsg;
	/// <summary>
	/// Static, so other code can read the path and readiness without an instance.
	/// </summary>
	public static string RawObbPath = string.Empty;
	public static string MountedObbPath = string.Empty;
	public static bool isObbPathReady;
	string MainScene = "GameInit";
	public string ObbName = "/main.59.com.brinevan.gplay.worldofthedecayed.obb";
	/// <summary>
	/// The bytes that a valid OBB file must end with.
	/// </summary>
	public byte[] EndTag = new byte[] { 0x55, 0xAA, 0xAA, 0x55 };
	private bool isMouted;

	public void Start()
	{
		string obbPathFromAndroid = string.Empty;
		using( AndroidJavaClass jc = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" ) )
		{
			using( AndroidJavaObject jo = jc.GetStatic< AndroidJavaObject >( "currentActivity" ) )
			{
				obbPathFromAndroid = jo.Call< string >( "UnityGetObbPath" );
				Debug.Log( "obbPathFromAndroid: " + obbPathFromAndroid );
			}
		}

		if( !string.IsNullOrEmpty( obbPathFromAndroid ) )
		{
			RawObbPath = obbPathFromAndroid + ObbName;

			if( File.Exists( RawObbPath ) )
			{
				FileInfo rawObbFile = new FileInfo( RawObbPath );
				long ActualLength = rawObbFile.Length;
				// Eight bytes is the minimum: four for the length header and four for the end tag.
				if( ActualLength < 8 )
				{
					isObbPathReady = false;
					obbhasError = true;
					Debug.Log( "Error: Obb File Size is Too Small : " + RawObbPath );
					return;
				}

				using( BinaryReader br = new BinaryReader( File.Open( RawObbPath, FileMode.Open ) ) )
				{
					br.BaseStream.Seek( 0, SeekOrigin.Begin );
					byte[] TotalLengthRaw = br.ReadBytes( 4 );
					bool IsLittleEndian = BitConverter.IsLittleEndian;
					// The header is big-endian, so on a little-endian CPU the bytes are reversed
					// before BitConverter reads them; bytes 00 00 10 00 give 4096.
					if( IsLittleEndian )
						Array.Reverse( TotalLengthRaw );
					UInt32 TotalLength = BitConverter.ToUInt32( TotalLengthRaw, 0 );

					long ObbFileHeaderTotalLength = Convert.ToInt64( TotalLength );
					// A truncated or padded file fails here, because the stored length must equal
					// the exact file size.
					if( ActualLength != ObbFileHeaderTotalLength )
					{
						isObbPathReady = false;
						obbhasError = true;
						Debug.Log( "Error: Obb File TotalLength doesn't Match, FileSize: " + ActualLength + "HeaderSize: " + ObbFileHeaderTotalLength );
						return;
					}

					// The tag comes from the last four bytes and is compared byte by byte; the
					// first mismatch fails the check.
					br.BaseStream.Seek( - 4, SeekOrigin.End );
					byte[] CompareTagRaw = br.ReadBytes( 4 );

					for( int i = 0; i != 4; i ++ )
					{
						if( EndTag[ i ] != CompareTagRaw[ i ] )
						{
							isObbPathReady = false;
							obbhasError = true;
							Debug.Log( "Error: Obb File EndTag doesn't Match,File End Tag is:" );
							for( int j = 0; j != 4; j ++ )
							{
								Debug.Log( string.Format( "Pos:{0},Value: {1}", j, CompareTagRaw[ j ] ) );
							}

							return;
						}
					}

					isObbPathReady = true;
				}

				if( isObbPathReady )
				{
					// The entry table is read only after the header checks pass; a bad table
					// clears isObbPathReady again.
					if( ParseObbFile() )
					{
						Debug.Log( "OBB is OK" );
					}
					else
					{
						Debug.Log( "Parse OBB failed" );
						isObbPathReady = false;
						obbhasError = true;
					}
				}
			}
			else
			{
				obbhasError = true;
				Debug.Log( "Failed to Find Obb File From : " + RawObbPath );
			}
		}
		else
		{
			obbhasError = true;
			Debug.Log( "obbPathFromAndroid is null" );
		}
	}
	public void Update()
	{
		// Nothing happens while the OBB is good. On error, ObbCheckFailedMsg must be assigned for
		// the message to show, and Update keeps trying until it is.
		if( isObbPathReady && !obbhasError )
		{
		}
		else
		{
			if( !isShowMsgBox && ObbCheckFailedMsg != null )
			{
				ObbCheckFailedMsg.SetActive( true );
				isShowMsgBox = true;

				Debug.Log( "Obb File Has Error,Show Quit MsgBox" );
			}
		}
	}

	private void OnObbCheckFailedMsgClick()
	{
		Debug.Log( "Application Quit: By Obb Check MsgBox" );
		Application.Quit();
	}

	/// <summary>
	/// Filled by ParseObbFile and null until a parse starts, so GetEntry returns null before then.
	/// </summary>
	private static Dictionary< string, ObbFileEntry > _pathToEntry;
	/// <summary>
	/// Keys are lower case with forward slashes, so lookups must use the same form; unknown paths
	/// return null.
	/// </summary>
	public static ObbFileEntry GetEntry( string path )
	{
		ObbFileEntry entry = null;
		if( _pathToEntry != null && _pathToEntry.TryGetValue( path, out entry ) )
		{
			return entry;
		}

		return null;
	}
	private bool ParseObbFile()
	{
		using( FileStream fileToRead = File.OpenRead( RawObbPath ) )
		{
			if( fileToRead == null )
				return false;

			// A new table replaces any earlier one, and a parse that fails partway leaves the
			// partly filled table in place.
			_pathToEntry = new Dictionary< string, ObbFileEntry >();
			byte[] aryEntry = new byte[ 1024 ];
			byte[] int32Buff = new byte[ 4 ];
			// After the four-byte total length comes a big-endian entry count, followed by the
			// entries.
			fileToRead.Seek( 4, SeekOrigin.Begin );
			fileToRead.Read( int32Buff, 0, int32Buff.Length );
			int nEntryCount = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( int32Buff, 0 ) );
			for( int i = 0 ; i < nEntryCount ; ++i )
			{
				// Each entry is a fixed 1024-byte path field followed by a four-byte offset and a
				// four-byte length, 1032 bytes in all; a short read fails the parse.
				if( fileToRead.Read( aryEntry, 0, aryEntry.Length ) != aryEntry.Length )
					return false;

				int strLength = 0;
				for( ; strLength < aryEntry.Length ; ++strLength )
				{
					if( aryEntry[ strLength ] == 0 )
						break;
				}

				// The path must end with a zero byte inside the 1024 bytes; a path that fills the
				// whole field fails.
				if( strLength == aryEntry.Length )
					return false;

				// Normalized so that, for example, Data\Maps\A.txt is stored as data/maps/a.txt.
				string strPath = Encoding.UTF8.GetString( aryEntry, 0, strLength ).ToLower().Replace( '\\', '/' );
				if( fileToRead.Read( int32Buff, 0, int32Buff.Length ) != int32Buff.Length )
					return false;

				int nFileOffset = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( int32Buff, 0 ) );
				if( fileToRead.Read( int32Buff, 0, int32Buff.Length ) != int32Buff.Length )
					return false;

				int nFileLength = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( int32Buff, 0 ) );
				ObbFileEntry entry = new ObbFileEntry();
				entry.path = strPath;
				entry.offset = nFileOffset;
				entry.len = nFileLength;
				// Two entries that normalize to the same path fail the whole parse.
				if( _pathToEntry.ContainsKey( entry.path ) )
					return false;
				_pathToEntry.Add( entry.path, entry );
			}
		}

		return true;
	}
}

/// <summary>
/// Location of one packed file: its normalized path, plus the offset and length read from the entry
/// table.
/// </summary>
public class ObbFileEntry
{
	public string path;
	public int offset;
	public int len;
}
