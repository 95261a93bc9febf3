/*
 * Coroutine that brings the data folder's resources up to the server's resource version. It
 * compares the server version from ProgramUpdate.ServerVersions with the one in version.txt, asks
 * before using mobile data when required, and downloads each listed file newer than the installed
 * version. result.value_0 is true when resources end up current or updating is turned off.
 */
using System.Collections;
using System.IO;
using System.Text;

///资源更新：把更新服务器上比安装的资源版本新的文件下载到数据目录
public static class ResourceUpdate
{
	///安装的资源版本记在数据目录的 version.txt 里
	public static string VersionFile()
	{
		return Path.Combine( UnityEngine.Application.dataPath, "version.txt" );
	}

	///服务器的 resource.txt 每行一个文件："版本 MD5 路径"，文件在 resource/路径
	public static IEnumerable UpdateCoroutine( bool noResourceUpdate, CReturnTuple<bool> result )
	{
		// With updating turned off, the result is true at once and nothing is downloaded.
		result.value_0 = noResourceUpdate;
		if( noResourceUpdate )
			yield break;

		CReturnTuple<CPatcher.SVersionInfo, CPatcher.SVersionInfo> versions = new CReturnTuple<CPatcher.SVersionInfo, CPatcher.SVersionInfo>();
		foreach( var _ in ProgramUpdate.ServerVersions( versions ) ) yield return null;
		if( !versions.value_1.IsValid() )
			yield break;

		CPatcher.SVersionInfo installed = CPatcher.SVersionInfo.Parse( File.Exists( VersionFile() ) ? File.ReadAllText( VersionFile() ) : null );
		if( !versions.value_1.IsNewerThan( installed ) )
		{
			result.value_0 = true;
			yield break;
		}

		//用移动数据网络下载之前先问玩家，记住他的回答
		bool canDownload;
		if( GameUpdateManager.instance.NeedConfirmWirelessDownloading( out canDownload ) )
		{
			CReturnTuple<bool> answer = new CReturnTuple<bool>();
			foreach( var _ in GameUpdateManager.instance.ConfirmWirelessDownloading( answer ) ) yield return null;
			canDownload = answer.value_0;
			GameUpdateManager.instance.SetConfirmWirelessDownloadingResult( canDownload );
		}
		if( !canDownload )
			yield break;

		string server = CPatcher.ServerUrl();
		CReturnTuple<Downloader.DownloadTaskErrorCode, byte[]> file = new CReturnTuple<Downloader.DownloadTaskErrorCode, byte[]>();
		foreach( var _ in Downloader.Download( server + "resource.txt", null, file ) ) yield return null;
		if( file.value_0 != Downloader.DownloadTaskErrorCode.None )
			yield break;

		string[] lines = Encoding.UTF8.GetString( file.value_1 ).Split( '\n', System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries );
		for( int i = 0; i < lines.Length; i++ )
		{
			// Splitting into at most three parts keeps a path with spaces whole. "3 abc12 ui/main
			// menu.png" gives version 3, checksum abc12 and path ui/main menu.png.
			string[] entry = lines[ i ].Split( ' ', 3 );
			if( !CPatcher.SVersionInfo.Parse( entry[ 0 ] ).IsNewerThan( installed ) )
				continue;

			ECUpdateUIManagerInstance.Value.ShowProgress( entry[ 2 ], i + 1, lines.Length );
			foreach( var _ in Downloader.Download( server + "resource/" + entry[ 2 ], entry[ 1 ], file ) ) yield return null;
			if( file.value_0 != Downloader.DownloadTaskErrorCode.None )
				yield break;

			string path = Path.Combine( UnityEngine.Application.dataPath, entry[ 2 ] );
			Directory.CreateDirectory( Path.GetDirectoryName( path ) );
			File.WriteAllBytes( path, file.value_1 );
		}

		// The new version is written only after every file has succeeded, so an interrupted update
		// starts again from the old version next time.
		File.WriteAllText( VersionFile(), versions.value_1.ToString() );
		result.value_0 = true;
	}
}
