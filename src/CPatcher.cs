/*
 * Reads the update server address from Configs/update_server.txt under the data folder, giving
 * null when the file is absent. It also parses and orders three-part version numbers.
 */
using System;
using System.IO;

///更新程序：更新服务器的地址和版本号
public static class CPatcher
{
	///更新服务器的地址，写在数据目录的 Configs/update_server.txt 里
	public static string ServerUrl()
	{
		string file = Path.Combine( UnityEngine.Application.dataPath, "Configs", "update_server.txt" );
		// Trims whitespace and every trailing slash, then adds one back, so text ending in two
		// slashes ends in exactly one.
		return File.Exists( file ) ? File.ReadAllText( file ).Trim().TrimEnd( '/' ) + "/" : null;
	}

	///版本号 "a.b.c"
	public struct SVersionInfo
	{
		public int major;
		public int minor;
		public int build;

		public static SVersionInfo MakeInvalid()
		{
			return new SVersionInfo() { major = -1, minor = -1, build = -1 };
		}

		public bool IsValid()
		{
			return major >= 0;
		}

		///读不出来时是无效版本
		public static SVersionInfo Parse( string text )
		{
			// Exactly three numeric parts are needed; 1.2 or 1.2.x gives the invalid version.
			string[] parts = ( text ?? "" ).Trim().Split( '.' );
			SVersionInfo v = MakeInvalid();
			if( parts.Length != 3 || !int.TryParse( parts[ 0 ], out v.major ) || !int.TryParse( parts[ 1 ], out v.minor ) || !int.TryParse( parts[ 2 ], out v.build ) )
				return MakeInvalid();
			return v;
		}

		public bool IsNewerThan( SVersionInfo other )
		{
			// Compared part by part, so 1.10.0 is newer than 1.9.5.
			if( major != other.major ) return major > other.major;
			if( minor != other.minor ) return minor > other.minor;
			return build > other.build;
		}

		public override string ToString()
		{
			return major + "." + minor + "." + build;
		}
	}
}
