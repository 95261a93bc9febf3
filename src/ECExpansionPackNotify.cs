/*
 * Reads expansion-pack dependency rules from an XML config and answers three questions: whether a
 * map may be entered, which packs a map needs, and whether a pack's prerequisite pack is
 * installed. Init must run first, because it resets state, loads the config into expPackDependList
 * and the per-pack table, and subscribes to the pack manager's download-end event. A finished
 * download becomes a notice, which is shown at once in a safe zone or queued until Refresh drains
 * it. Refresh also recomputes each pending dependency's state and picks at most one to pass to
 * NotifyDependencyUnavailable.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using XmlUtility;

public class ECExpansionPackNotify
{
	/// <summary>
	/// Holds one entry per dependency element in the config, in file order; it is rebuilt by
	/// LoadExpansionPackConfig and scanned by every query here.
	/// </summary>
	public List< ECExpPackDepend > expPackDependList = new List< ECExpPackDepend >();
	/// <summary>
	/// Download notices waiting for Refresh; AddMessageBoxNotify fills it only when the player is
	/// outside a safe zone.
	/// </summary>
	Queue< ECExpPackNotify > m_messageBoxNotify = new Queue< ECExpPackNotify >();
	/// <summary>
	/// Scratch list shared by TryToEnterMap and Refresh; each one fills it and clears it before
	/// returning, so it is empty between calls.
	/// </summary>
	private List< ECExpPackDepend > m_dependList = new List< ECExpPackDepend >();

	/// <summary>
	/// Per-pack settings from an expansion_pack element: the pack that must be installed first, and
	/// a fallback prompt.
	/// </summary>
	struct ExpansionPackData
	{
		public string	m_dependPack;
		public string	m_prompt;
	}
	/// <summary>
	/// Keyed by pack id; a pack appears only when it has a non-empty need or prompt attribute, and
	/// a later element with the same id overwrites the earlier one.
	/// </summary>
	private Dictionary< string, ExpansionPackData > m_PackDepend = new Dictionary< string, ExpansionPackData >();

	public static ECExpansionPackNotify instance
	{
		get { return CGame.Instance.ExpansionPackNotify; }
	}

	/// <summary>
	/// Returns false if any Map dependency names this map while its pack is not yet Installed;
	/// Downloaded is not enough.
	/// </summary>
	public bool CanEnterMap( string strMapID )
	{
		for( int i = 0; i < expPackDependList.Count; i ++ )
		{
			if( expPackDependList[ i ].DependMapID == strMapID
				&& !expPackDependList[ i ].IsInstalled()
				)
				return false;
		}

		return true;
	}

	/**
	 * @brief 查询是否可进入某地图，如果不可进入，是否对玩家可见的提示
	 * @param strMapID 地图名字
	 * @param prompt 查询可否进入地图后，如果不可进入返回相关提示，可为空
	 * @param check 为真时通知依赖不可用，否则通过prompt返回提示
	 * @return 是否可进入地图
	 */
	public bool TryToEnterMap( string strMapID, out string prompt, bool check = true )
	{
		prompt = null;
		// Collects every missing pack for the map rather than stopping at the first, so the
		// notification receives the full list.
		for( int i = 0; i < expPackDependList.Count; i ++ )
		{
			if( expPackDependList[ i ].DependMapID == strMapID
				&& !expPackDependList[ i ].IsInstalled()
				)
			{
				m_dependList.Add( expPackDependList[ i ] );
			}
		}

		if( m_dependList.Count > 0 )
		{
			if( check )
			{
				NotifyDependencyUnavailable( m_dependList );
			}
			else
			{
				// Only the first missing dependency supplies the prompt; when check is true the
				// out value stays null.
				prompt = GetPromptString( m_dependList[ 0 ] );
			}

			// Cleared before returning so the shared scratch list does not carry entries into the
			// next call.
			m_dependList.Clear( );
			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Returns null rather than an empty list when nothing matches, so callers must check for null;
	/// only Map dependencies can match, and pack ids are not deduplicated.
	/// </summary>
	public List< string > GetDependExpPackIDList( string strMapID )
	{
		List< string > results = null;
		for( int i = 0; i < expPackDependList.Count; i ++ )
		{
			if( expPackDependList[ i ].DependMapID != strMapID )
			{
				continue;
			}

			if( results == null )
			{
				results = new List< string >();
			}
			results.Add( expPackDependList[ i ].pack_id );
		}

		return results;
	}

	public void Init()
	{
		// Releasing first stops a second Init from subscribing the handler twice, and resets
		// states before the list is rebuilt.
		Release();
		LoadExpansionPackConfig();
		CGame.Instance.ExpansionPackMgr.DownloadEndEvent += OnEventPackDownloadEnd;
	}

	public void Release()
	{
		CGame.Instance.ExpansionPackMgr.DownloadEndEvent -= OnEventPackDownloadEnd;
		Clear();
	}

	/// <summary>
	/// Resets every dependency's state to Unknown but keeps the list and the is_prompt flags.
	/// </summary>
	public void Clear()
	{
		for( int i = 0; i < expPackDependList.Count; i ++ )
		{
			expPackDependList[ i ].state.Value
					= ECExpPackDepend.State.Unknown;
		}
	}

	/// <summary>
	/// Because this returns false, AddMessageBoxNotify queues every notice and the scene and
	/// level-up handlers never call Refresh.
	/// </summary>
	public static bool IsInSafeZone()
	{
		return false;
	}

	void OnScenePostEnter( object sender, EventArgs arg )
	{
		if( IsInSafeZone() )
		{
			Refresh( );
		}
	}

	void OnHostPlayerLevelup( object sender, GameEvent_HostPlayerLevelup arg )
	{
		if( IsInSafeZone() )
		{
			Refresh();
		}
	}

	void OnPackDownloadEnd( string packId, bool bSucceeded, Downloader.DownloadTaskErrorCode errorCode )
	{
		{
			ExpansionPackInfo packInfo;
			// Downloads of ids that the pack manager does not know produce no notice.
			if( CGame.Instance.ExpansionPackMgr.FindPackInfo( packId, out packInfo ) )
			{
				AddMessageBoxNotify( new ECExpPackNotify( packId, bSucceeded, errorCode ) );
			}
		}
	}

	void OnEventPackDownloadEnd( object sender, ExpansionPackManager.DownloadEndEventArgs arg )
	{
		OnPackDownloadEnd( arg.id, arg.bSucceeded, arg.errorCode );
	}

	/// <summary>
	/// Prefers the dependency's own prompt; when that is null or empty it falls back to the
	/// pack-level prompt in m_PackDepend, and it may still return null.
	/// </summary>
	string GetPromptString( ECExpPackDepend dData )
	{
		string strPrompt = dData.prompt;
		if( string.IsNullOrEmpty( strPrompt ) )
		{
			ExpansionPackData data;
			if( m_PackDepend.TryGetValue( dData.pack_id, out data ) )
			{
				strPrompt = data.m_prompt;
			}
		}
		return strPrompt;
	}

	void NotifyDependencyUnavailable( List< ECExpPackDepend > dependList )
	{
	}

	void AddMessageBoxNotify( ECExpPackNotify notify )
	{
		if( IsInSafeZone() )
		{
			{
				MessageBoxNotifyAtOnce( notify );
			}
		}
		else
		{
			m_messageBoxNotify.Enqueue( notify );
		}
	}

	/// <summary>
	/// On failure the display text starts as the pack id and is replaced by the pack's name when
	/// the manager has info for it; the message id depends on whether the error was an MD5
	/// mismatch.
	/// </summary>
	void MessageBoxNotifyAtOnce( ECExpPackNotify notify )
	{
		if( notify.succeeded )
		{
		}
		else
		{
			{
				string strValue = notify.packId;

				ExpansionPackInfo packInfo;
				if( CGame.Instance.ExpansionPackMgr.FindPackInfo( notify.packId, out packInfo ) )
				{
					{
						strValue = packInfo.name;
					}
				}

				int nID = notify.succeeded ? 3151
						: ( notify.errorCode == Downloader.DownloadTaskErrorCode.Md5Dismatch ? 3158 : 3152 );
			}
				
		}
	}

	/// <summary>
	/// Lets pending non-map dependencies prompt again: once is_prompt is false, a Level dependency
	/// computes Open, so Refresh sees Locked change to Open and reports it once more.
	/// </summary>
	public void ClearPromptHistory()
	{
		for( int i = 0; i < expPackDependList.Count; i ++ )
		{
			if( expPackDependList[ i ].IsInstalledOrDownloaded() )
			{
				continue;
			}

			if( expPackDependList[ i ].type == ECExpPackDepend.Type.Map )
			{
				//地图依赖没有提示
				continue;
			}

			expPackDependList[ i ].is_prompt = false;
		}
	}

	void Refresh()
	{
		// Queued notices are flushed before any dependency is checked.
		while( m_messageBoxNotify.Count > 0 )
		{
			MessageBoxNotifyAtOnce( m_messageBoxNotify.Dequeue() );
		}

		for( int i = 0; i < expPackDependList.Count; i ++ )
		{
			ECExpPackDepend ld = expPackDependList[ i ];
			if( ld.IsInstalledOrDownloaded() )
			{
				continue;
			}

			if( ld.type == ECExpPackDepend.Type.Map )
			{
				//地图依赖没有提示
				continue;
			}

			// Example for a Level rule with be_quiet false and on_login true: the first pass goes
			// from Unknown to Open, reports it and sets is_prompt; the next pass computes Locked
			// with no report; it then stays Locked until ClearPromptHistory clears is_prompt.
			ECExpPackDepend.State oldState = ld.state.Value;
			ECExpPackDepend.State newState = ld.CalcDependencyState();
			ld.state.Value = newState;
			if( ( oldState == ECExpPackDepend.State.Locked && newState == ECExpPackDepend.State.Open )
					|| ( oldState == ECExpPackDepend.State.Unknown && newState == ECExpPackDepend.State.Open
					&& expPackDependList[ i ].on_login ) )
			{
				ld.is_prompt = true;
				m_dependList.Add( ld );
				// Stops at the first dependency to report, so each Refresh reports at most one,
				// and later entries keep their old state until the next call.
				break;
			}
		}

		if( m_dependList.Count > 0 )
		{
			NotifyDependencyUnavailable( m_dependList );
			m_dependList.Clear();
		}
	}

	/// <summary>
	/// True when the pack has no config entry or no need attribute; otherwise true only when the
	/// needed pack is Installed. depPack returns the needed pack id, or null when there is no
	/// entry.
	/// </summary>
	public bool IsPrevPackReady( string packID, out string depPack )
	{
		ExpansionPackData data;
		if( !m_PackDepend.TryGetValue( packID, out data ) )
		{
			depPack = null;
			return true;
		}

		depPack = data.m_dependPack;
		if( string.IsNullOrEmpty( depPack ) )
		{
			return true;
		}

		ExpansionPackStateType depType = CGame.Instance.ExpansionPackMgr.GetPackStateType( depPack );
		return depType == ExpansionPackStateType.Installed;
	}
	
	void LoadExpansionPackConfig()
	{
		// The list is cleared before the file is opened, so a missing file leaves no dependencies
		// and every map enterable; m_PackDepend is not cleared here.
		expPackDependList.Clear();
		AString assetPath = new AString( "Configs/expansion_pack_config.xml", true );
		AFileImage xmlFile = new AFileImage();
		if( !xmlFile.Open( assetPath, false ) )
		{
			UnityEngine.Debug.Log( string.Format( "Failed to open {0}", assetPath ) );
			return;
		}
		XmlDocument doc = new XmlDocument();
		doc.Load( xmlFile.GetStream() );
		xmlFile.Close();

		// The root must be expansion_pack_config; only its expansion_pack children are read, and
		// other nodes are skipped.
		var expansionPackConfig = doc.RequireChild( "expansion_pack_config" );
		foreach( XmlNode expansionPack in expansionPackConfig.ChildNodes )
		{
			if( expansionPack.Name == "expansion_pack" )
			{
				string strPackID = expansionPack.StringAttribute( "id" );
				string strDepend = null;
				string strPrompt = null;
				if( expansionPack.CheckAttribute( "need" ) )
				{
					strDepend = expansionPack.StringAttribute( "need" );
				}
				if( expansionPack.CheckAttribute( "prompt" ) )
				{
					strPrompt = expansionPack.StringAttribute( "prompt" );
				}
				if( !string.IsNullOrEmpty( strDepend ) || !string.IsNullOrEmpty( strPrompt ) )
				{
					var data = new ExpansionPackData();
					if( !string.IsNullOrEmpty( strDepend ) )
					{
						data.m_dependPack = strDepend;
					}
					if( !string.IsNullOrEmpty( strPrompt ) )
					{
						data.m_prompt = strPrompt;
					}
					m_PackDepend[ strPackID ] = data;
				}
				foreach( XmlNode xn in expansionPack.ChildNodes )
				{
					if( xn.Name == "dependency" )
					{
						// Each dependency element must carry type, value, on_login, prompt and
						// quiet attributes; the two flags go through Convert.ToBoolean, which
						// accepts only true or false text in any case. An unrecognized type leaves
						// Type.None.
						string strType = xn.Attributes[ "type" ].Value;
						ECExpPackDepend.Type type = ECExpPackDepend.Type.None;
						if( strType == "stage" )
						{
							type = ECExpPackDepend.Type.Stage;
						}
						else if( strType == "level" )
						{
							type = ECExpPackDepend.Type.Level;
						}
						else if( strType == "finish_stage" )
						{
							type = ECExpPackDepend.Type.FinishStage;
						}
						else if( strType == "map" )
						{
							type = ECExpPackDepend.Type.Map;
						}

						string strValue = xn.Attributes[ "value" ].Value;
						bool on_login = Convert.ToBoolean( xn.Attributes[ "on_login" ].Value );
						string strPrompt2 = xn.Attributes[ "prompt" ].Value;
						bool quiet = Convert.ToBoolean( xn.Attributes[ "quiet" ].Value );
						ECExpPackDepend ed = new ECExpPackDepend( strPackID, type, strValue, on_login, strPrompt2, quiet );
						expPackDependList.Add( ed );
					}
				}
			}
		}
	}
}

/// <summary>
/// One dependency rule linking a pack to a condition; value is the map id for Map rules and is
/// otherwise kept as read.
/// </summary>
public class ECExpPackDepend
{
	public enum Type
	{
		None,
		Stage,
		Level,
		FinishStage,
		Map
	}

	public enum State
	{
		Unknown,
		Locked,
		Open
	}

	public string										pack_id;
	public Type									type;
	public string value;
	public string prompt;
	public bool on_login;
	public bool be_quiet;
	/// <summary>
	/// Set by Refresh when this rule is reported and cleared by ClearPromptHistory; Level rules
	/// read it in CalcDependencyState.
	/// </summary>
	public bool is_prompt;
	public Identity< State > state = new Identity< State >();

	public ECExpPackDepend( string strPackID, Type eType, string strValue, bool bOnLogin, string strPrompt, bool bQuiet )
	{
		pack_id = strPackID;
		type = eType;
		value = strValue;
		on_login = bOnLogin;
		prompt = strPrompt;
		be_quiet = bQuiet;

		is_prompt = false;
	}

	/// <summary>
	/// Empty for every type but Map, so map queries only see Map rules.
	/// </summary>
	public string DependMapID
	{
		get { return type == Type.Map ? value : string.Empty; }
	}

	public bool IsInstalled()
	{
		ExpansionPackStateType stateType = CGame.Instance.ExpansionPackMgr.GetPackStateType( pack_id );
		return stateType == ExpansionPackStateType.Installed;
	}

	public bool IsInstalledOrDownloaded()
	{
		ExpansionPackStateType stateType = CGame.Instance.ExpansionPackMgr.GetPackStateType( pack_id );
		return ( stateType == ExpansionPackStateType.Installed
				|| stateType == ExpansionPackStateType.Downloaded );
	}

	/// <summary>
	/// Level rules give Locked only when not quiet and already prompted, and Open otherwise;
	/// FinishStage is always Open; Stage, Map and None give Unknown, which Refresh never reports.
	/// </summary>
	public State CalcDependencyState()
	{
		switch( type )
		{
			case Type.Level:
				{
					bool bIsLockState = !be_quiet;
					if( bIsLockState && is_prompt )
					{
						return State.Locked;
					}
					else
					{
						return State.Open;
					}
				}
			case Type.FinishStage:
				{
					return State.Open;
				}

			default:
				return State.Unknown;
		}
	}
}

/// <summary>
/// One finished download, carried from the download-end handler to the notice queue.
/// </summary>
internal struct ECExpPackNotify
{
	public string	packId;
	public bool succeeded;
	public Downloader.DownloadTaskErrorCode		errorCode;

	public ECExpPackNotify( string strPackID, bool bSucceeded, Downloader.DownloadTaskErrorCode errorCode )
	{
		packId = strPackID;
		succeeded = bSucceeded;
		this.errorCode = errorCode;
	}
}
