using System.Collections;
using UnityEngine;

///更新时的对话框：问题写到日志，玩家按 Y(是/确定) 或 N(否) 回答
public class UpdateMessageBox
{
	public enum MessageBoxType
	{
		OK,
		YES_NO,
	}

	public enum MessageBoxResult
	{
		OK,
		YES,
		NO,
	}

	public static IEnumerable Pop( string text, MessageBoxType type, CReturnTuple<MessageBoxResult> result )
	{
		Debug.Log( type == MessageBoxType.YES_NO ? text + " [Y/N]" : text + " [Y]" );
		while( true )
		{
			if( Input.GetKeyDown( KeyCode.Y ) )
			{
				result.value_0 = type == MessageBoxType.YES_NO ? MessageBoxResult.YES : MessageBoxResult.OK;
				yield break;
			}
			if( type == MessageBoxType.YES_NO && Input.GetKeyDown( KeyCode.N ) )
			{
				result.value_0 = MessageBoxResult.NO;
				yield break;
			}
			yield return null;
		}
	}
}
