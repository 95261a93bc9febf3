/*
 * Tracks the expansion packs listed in the config and moves each one through folders under the
 * application data path. Init reads the config and installs any download finished in an earlier
 * run. Download is a coroutine that fetches the pack's file list and files into a ".part" folder,
 * renames that folder on success and raises DownloadEndEvent. GetPackStateType derives the state
 * from which folders exist plus the in-memory downloading set, so only the folders carry the state
 * across restarts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using XmlUtility;

///扩展包：配置 Configs/expansion_pack_config.xml 列出的包，从更新服务器下载到数据目录的 download/包id，
///下次启动时安装到 expansion/包id
public class ExpansionPackManager
{
	public class DownloadEndEventArgs : EventArgs
	{
		public string id;
		public bool bSucceeded;
		public Downloader.DownloadTaskErrorCode errorCode;
	}

	public event EventHandler<DownloadEndEventArgs> DownloadEndEvent;

	/// <summary>
	/// Keyed by pack id; if the config repeats an id, the later entry replaces the earlier one.
	/// </summary>
	Dictionary<string, ExpansionPackInfo> m_packs = new Dictionary<string, ExpansionPackInfo>();
	HashSet<string> m_downloading = new HashSet<string>();

	/// <summary>
	/// For example, folder "download" and id "p1" give dataPath/download/p1.
	/// </summary>
	static string PackDir( string folder, string packId )
	{
		return Path.Combine( UnityEngine.Application.dataPath, folder, packId );
	}

	///读配置，安装已下载的包
	public void Init()
	{
		m_packs.Clear();
		AFileImage xmlFile = new AFileImage();
		// Without the config no pack is known, so every id reports Unknown.
		if( !xmlFile.Open( new AString( "Configs/expansion_pack_config.xml", true ), false ) )
			return;
		XmlDocument doc = new XmlDocument();
		doc.Load( xmlFile.GetStream() );
		xmlFile.Close();

		foreach( XmlNode pack in doc.RequireChild( "expansion_pack_config" ).ChildNodes )
		{
			if( pack.Name != "expansion_pack" )
				continue;
			string id = pack.StringAttribute( "id" );
			m_packs[ id ] = new ExpansionPackInfo() { name = pack.CheckAttribute( "name" ) ? pack.StringAttribute( "name" ) : id };
			// A pack downloaded in an earlier run is installed here by moving its folder, after
			// the parent expansion folder has been created.
			if( Directory.Exists( PackDir( "download", id ) ) )
			{
				Directory.CreateDirectory( Path.GetDirectoryName( PackDir( "expansion", id ) ) );
				Directory.Move( PackDir( "download", id ), PackDir( "expansion", id ) );
			}
		}
	}

	public bool FindPackInfo( string packId, out ExpansionPackInfo info )
	{
		return m_packs.TryGetValue( packId, out info );
	}

	public ExpansionPackStateType GetPackStateType( string packId )
	{
		// The checks run in order, so Installed wins over Downloaded, and Downloading is reported
		// only while neither folder exists.
		if( !m_packs.ContainsKey( packId ) )
			return ExpansionPackStateType.Unknown;
		if( Directory.Exists( PackDir( "expansion", packId ) ) )
			return ExpansionPackStateType.Installed;
		if( Directory.Exists( PackDir( "download", packId ) ) )
			return ExpansionPackStateType.Downloaded;
		return m_downloading.Contains( packId ) ? ExpansionPackStateType.Downloading : ExpansionPackStateType.NotDownloaded;
	}

	///服务器的 expansion/包id.txt 每行一个文件："MD5 路径"，文件在 expansion/包id/路径；下载完发出 DownloadEndEvent
	public IEnumerable Download( string packId )
	{
		// Only a NotDownloaded pack starts, so a second call for a pack that is already
		// downloading returns at once.
		if( GetPackStateType( packId ) != ExpansionPackStateType.NotDownloaded )
			yield break;
		m_downloading.Add( packId );

		string server = CPatcher.ServerUrl() + "expansion/" + packId;
		// Files are written under a ".part" suffix, so a partial download never reports
		// Downloaded, because GetPackStateType checks only the folder without the suffix.
		string part = PackDir( "download", packId + ".part" );
		Directory.CreateDirectory( part );
		CReturnTuple<Downloader.DownloadTaskErrorCode, byte[]> file = new CReturnTuple<Downloader.DownloadTaskErrorCode, byte[]>();
		// The list itself has no MD5 to check against, hence null.
		foreach( var _ in Downloader.Download( server + ".txt", null, file ) ) yield return null;
		if( file.value_0 == Downloader.DownloadTaskErrorCode.None )
		{
			// Empty lines are dropped and entries trimmed, so "\r\n" line endings also work.
			foreach( string line in Encoding.UTF8.GetString( file.value_1 ).Split( '\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries ) )
			{
				// A count of 2 keeps spaces in the path: "abc12 dir/a b.txt" gives MD5 "abc12" and
				// path "dir/a b.txt".
				string[] entry = line.Split( ' ', 2 );
				foreach( var _ in Downloader.Download( server + "/" + entry[ 1 ], entry[ 0 ], file ) ) yield return null;
				// The first failing file stops the loop, and file.value_0 keeps that error for the
				// event.
				if( file.value_0 != Downloader.DownloadTaskErrorCode.None )
					break;
				string path = Path.Combine( part, entry[ 1 ] );
				Directory.CreateDirectory( Path.GetDirectoryName( path ) );
				File.WriteAllBytes( path, file.value_1 );
			}
		}

		// An empty list still counts as success and installs an empty pack folder.
		bool succeeded = file.value_0 == Downloader.DownloadTaskErrorCode.None;
		if( succeeded )
			Directory.Move( part, PackDir( "download", packId ) );
		else if( Directory.Exists( part ) )
			Directory.Delete( part, true );
		// Cleared before the event, so handlers see the final state.
		m_downloading.Remove( packId );

		if( DownloadEndEvent != null )
			DownloadEndEvent( this, new DownloadEndEventArgs() { id = packId, bSucceeded = succeeded, errorCode = file.value_0 } );
	}
}
