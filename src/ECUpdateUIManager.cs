/*
 * Holds an "UpdateUI" GameObject created with the manager and logs progress; Destroy removes the
 * object and clears the shared instance.
 */
using UnityEngine;

///更新的进度显示：一个界面物体，进度写在日志里
public class ECUpdateUIManager
{
	GameObject _ui = new GameObject( "UpdateUI" );

	public void ShowProgress( string file, int index, int count )
	{
		Debug.Log( string.Format( "Updating {0} ({1}/{2})", file, index, count ) );
	}

	public void Destroy()
	{
		Object.Destroy( _ui );
		ECUpdateUIManagerInstance.Release();
	}
}
