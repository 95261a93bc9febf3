/*
 * Meant to run as a coroutine, it yields once per frame until Y or N goes down, with Y winning if
 * both do in one frame; the caller then reads the answer from result.
 */
using System.Collections;
using UnityEngine;

///更新时的对话框：问题写到日志，玩家按 Y(是) 或 N(否) 回答
public class UpdateMessageBox
{
	public enum MessageBoxType
	{
		YES_NO,
	}

	public enum MessageBoxResult
	{
		YES,
		NO,
	}

	public static IEnumerable Pop( string text, MessageBoxType type, CReturnTuple<MessageBoxResult> result )
	{
		Debug.Log( text + " [Y/N]" );
		while( true )
		{
			if( Input.GetKeyDown( KeyCode.Y ) )
			{
				result.value_0 = MessageBoxResult.YES;
				yield break;
			}
			if( Input.GetKeyDown( KeyCode.N ) )
			{
				result.value_0 = MessageBoxResult.NO;
				yield break;
			}
			yield return null;
		}
	}
}
