/*
 * Drives the startup patch flow as coroutines: the program update runs first, then the resource
 * update, while the screen is kept awake and backup-file migration in the native library is
 * paused. Also holds the launcher string table, caches the user's answer about downloading over a
 * carrier data network, and maps asset paths to hashed file names under unpackedab.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

///终极干脆利落的全局管理器，移除任何无关的动态逻辑，简化流程
public class GameUpdateManager
{
	/// <summary>
	/// Created eagerly; the private constructor loads the launcher string table once.
	/// </summary>
	public readonly static GameUpdateManager instance = new GameUpdateManager();

	//静态
	const string _dllName = "AngelicaMobile";
	[ DllImport( _dllName, EntryPoint = "exp_af_SetCopyBackupFilePackage" ) ]
	static extern void exp_af_SetCopyBackupFilePackage( bool isCopy );

	//状态
	public bool noProgramUpdate = false;
	public bool noResourceUpdate = false;
	/// <summary>
	/// Bit flags, so several reasons can keep the screen awake at once; the Patcher bit is set and
	/// cleared without touching the others.
	/// </summary>
	public volatile StopScreenSleepReason stopScreenSleepReason = StopScreenSleepReason.None;
	/// <summary>
	/// Null until SetConfirmWirelessDownloadingResult stores the user's answer; after that
	/// NeedConfirmWirelessDownloading stops asking.
	/// </summary>
	bool? _isWirelessDownloadingConfirmed = null;

	//文本
	public readonly PatcherSpace.StringTable stringTable = new PatcherSpace.StringTable();

	public CPatcher.SVersionInfo minimumResourceVersion = CPatcher.SVersionInfo.MakeInvalid();

	//////////////////////////////////////////////////////////////////////////////

	GameUpdateManager() //单例模式
	{
		//加载文本
		var textAsset = Resources.Load( "launcher/stringtable", typeof( TextAsset ) ) as TextAsset;
		// If the asset is missing, the table stays empty.
		if( textAsset != null )
		{
			stringTable.LoadText( textAsset.text );
		}
	}

	///执行整个更新流程：先更新客户端程序，再更新资源
	public System.Collections.IEnumerable UpdateCoroutine()
	{
		//停止屏幕关闭
		stopScreenSleepReason |= StopScreenSleepReason.Patcher;

		//停止从备份迁移资源
		exp_af_SetCopyBackupFilePackage( false );

		if( !noProgramUpdate )
		{
			//更新客户端程序
			CReturnTuple<ProgrameUpdateResult> updateResult = new CReturnTuple<ProgrameUpdateResult>() { };
			
			// The nested coroutine is stepped inline, yielding once per step, and it reports back
			// through updateResult when it ends.
			foreach( var _ in ProgramUpdate.UpdateCoroutine( updateResult ) ) yield return null;
			if( updateResult.value_0 == ProgrameUpdateResult.Skip )
			{
				// A Skip result exits the game, and the resource step never runs.
				CGame.Instance.Exit();
				yield break;
			}
		}

		{
			//更新资源
			CReturnTuple<bool> updateResult = new CReturnTuple<bool>();

			// Runs even when noResourceUpdate is set; the flag is passed on for the resource
			// coroutine to handle.
			foreach( var _ in ResourceUpdate.UpdateCoroutine( noResourceUpdate, updateResult ) ) yield return null;
		}

		//销毁进度条
		ECUpdateUIManagerInstance.Value.Destroy();

		//重新激活屏幕关闭
		stopScreenSleepReason &= ~StopScreenSleepReason.Patcher;
	}

	///判断是否要确认当前是否是在使用通信网络下载
	public bool NeedConfirmWirelessDownloading( out bool canDownload )
	{
		//已经有确认结果了
		if( _isWirelessDownloadingConfirmed.HasValue )
		{
			canDownload = _isWirelessDownloadingConfirmed.Value;
			return false;
		}

		//确认当前并不使用移动通信数据网络
		if( !GameEngine.Instance.Network.IsCarrierDataNetwork )
		{
			canDownload = true;
			return false;
		}

		//可能需要弹出提示
		canDownload = true; //1.2需求修改：下载继续

		// True asks the caller to show a confirmation, although canDownload is already true here,
		// as it is on the non-carrier path.
		return true;
	}

	///设置下载确认结果
	public void SetConfirmWirelessDownloadingResult( bool canDownload )
	{
		_isWirelessDownloadingConfirmed = canDownload;
	}

	///通过弹出对话框的方式确认是否要在当前是否是在使用通信网络下载
	public System.Collections.IEnumerable ConfirmWirelessDownloading( CReturnTuple<bool> result )
	{
		bool canDownload;
		// When no prompt is needed, the cached or default answer is returned without showing a
		// dialog.
		if( !NeedConfirmWirelessDownloading( out canDownload ) )
		{
			result.value_0 = canDownload;
			yield break;
		}

		CReturnTuple<UpdateMessageBox.MessageBoxResult> msgBoxRslt = new CReturnTuple<UpdateMessageBox.MessageBoxResult>() { };

		foreach( var _ in UpdateMessageBox.Pop( stringTable["confirm download via wireless network"], UpdateMessageBox.MessageBoxType.YES_NO, msgBoxRslt ) ) yield return null;

		// Only YES allows the download; the answer is not cached here, so callers must store it
		// with SetConfirmWirelessDownloadingResult.
		result.value_0 = ( msgBoxRslt.value_0 == UpdateMessageBox.MessageBoxResult.YES );
	}

	public bool IsProcessJustResumed()
	{
		return EntryPointCache.IsJustResumed();
	}

	// 转换文件路径
	string _strPathTrans = null;
	/// <summary>
	/// One MD5 instance is shared by both TransPath overloads; _strPathTrans only holds the last
	/// result.
	/// </summary>
	MD5 _md5Alg = MD5.Create();

	public string TransPath( string path )
	{
		// Hashes the UTF-16 little-endian bytes of the path, so the mapping depends on the exact
		// characters, including case.
		var dataToHash = System.Text.Encoding.Unicode.GetBytes( path.ToString() );
		var hashedData = _md5Alg.ComputeHash( dataToHash );
		// The hex digest is 32 lower-case characters, so the two-character bucket below always
		// applies.
		string hashString = BitConverter.ToString( hashedData ).Replace( "-", string.Empty ).ToLower();

		hashString = hashString + ".unity3d";

		//先创建一堆子文件夹，防止在unpackedab一层放太多文件，导致文件系统搜索效率下降
		//例如 path.unity3d --hash--> 0cc175b9c0f1b6a831c399e269772661 --> 0c/0cc175b9c0f1b6a831c399e269772661.unity3d
		if( hashString.Length > 2 ) hashString = Path.Combine( hashString.Substring( 0, 2 ), hashString );

		_strPathTrans = Path.Combine( "unpackedab", hashString );

		return _strPathTrans;
	}

	/// <summary>
	/// Same mapping as the overload above, with the caller's extension in place of .unity3d; Ext
	/// must include its leading dot.
	/// </summary>
	public string TransPath( string path, string Ext )
	{
		byte[] dataToHash = System.Text.Encoding.Unicode.GetBytes( path.ToString() );
		byte[] hashedData = _md5Alg.ComputeHash( dataToHash );
		string hashString = BitConverter.ToString( hashedData ).Replace( "-", string.Empty ).ToLower();
		hashString = hashString + Ext;

		if( hashString.Length > 2 )
			hashString = Path.Combine( hashString.Substring( 0, 2 ), hashString );

		_strPathTrans = Path.Combine( "unpackedab", hashString );

		return _strPathTrans;
	}
}
