/*
 * Coroutine steps, run by iterating the IEnumerable, that fetch the update server's version.txt
 * and decide whether the installed program is current. Results go into a CReturnTuple that the
 * caller reads after iteration ends. ServerVersions is also driven by ResourceUpdate to get the
 * resource version.
 */
using System.Collections;
using System.Text;

///程序更新：比较安装的程序版本和更新服务器上的版本
public static class ProgramUpdate
{
	public static IEnumerable UpdateCoroutine( CReturnTuple<ProgrameUpdateResult> result )
	{
		// Failed is set first, so every early exit, such as an unreachable server, reports it.
		result.value_0 = ProgrameUpdateResult.Failed;
		CReturnTuple<CPatcher.SVersionInfo, CPatcher.SVersionInfo> versions = new CReturnTuple<CPatcher.SVersionInfo, CPatcher.SVersionInfo>();
		// Each step of the inner download is passed on, so the caller's loop drives both
		// coroutines.
		foreach( var _ in ServerVersions( versions ) ) yield return null;
		if( !versions.value_0.IsValid() )
			yield break;

		if( !versions.value_0.IsNewerThan( CPatcher.SVersionInfo.Parse( GameEntry.Instance.programVer ) ) )
		{
			result.value_0 = ProgrameUpdateResult.Latest;
			yield break;
		}

		UnityEngine.Debug.Log( "A new program " + versions.value_0 + " is out; install it to play" );
		result.value_0 = ProgrameUpdateResult.Skip;
	}

	///取更新服务器 version.txt 里的程序版本(value_0)和资源版本(value_1)，取不到时都无效
	public static IEnumerable ServerVersions( CReturnTuple<CPatcher.SVersionInfo, CPatcher.SVersionInfo> result )
	{
		result.value_0 = result.value_1 = CPatcher.SVersionInfo.MakeInvalid();
		string server = CPatcher.ServerUrl();
		if( server == null )
			yield break;

		CReturnTuple<Downloader.DownloadTaskErrorCode, byte[]> file = new CReturnTuple<Downloader.DownloadTaskErrorCode, byte[]>();
		foreach( var _ in Downloader.Download( server + "version.txt", null, file ) ) yield return null;
		if( file.value_0 != Downloader.DownloadTaskErrorCode.None )
			yield break;

		PatcherSpace.StringTable table = new PatcherSpace.StringTable();
		table.LoadText( Encoding.UTF8.GetString( file.value_1 ) );
		result.value_0 = CPatcher.SVersionInfo.Parse( table[ "program" ] );
		result.value_1 = CPatcher.SVersionInfo.Parse( table[ "resource" ] );
	}
}
