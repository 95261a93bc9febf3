/*
 * Fetches a URL as a frame-stepped sequence: the caller iterates the enumerator, which yields once
 * per frame until the shared HttpClient task finishes, and then reads the outcome from the result
 * tuple.
 */
using System;
using System.Collections;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;

///从更新服务器下载文件：按帧等待，下载的内容按MD5校验
public class Downloader
{
	public enum DownloadTaskErrorCode
	{
		None,
		NetworkError,
		Md5Dismatch,
	}

	/// <summary>
	/// One client is shared by all downloads; a request that runs past 30 seconds is cancelled and
	/// reported as a network error.
	/// </summary>
	static readonly HttpClient _client = new HttpClient() { Timeout = TimeSpan.FromSeconds( 30 ) };

	///取 url 的内容到 result.value_1；md5 为 null 时不校验
	public static IEnumerable Download( string url, string md5, CReturnTuple<DownloadTaskErrorCode, byte[]> result )
	{
		Task<byte[]> task = _client.GetByteArrayAsync( url );
		while( !task.IsCompleted ) yield return null;

		// On failure value_1 is not touched, so callers must check value_0 before using the data.
		if( task.Status != TaskStatus.RanToCompletion )
		{
			UnityEngine.Debug.Log( string.Format( "Failed to download {0}: {1}", url, task.IsFaulted ? task.Exception.InnerException.Message : "timed out" ) );
			result.value_0 = DownloadTaskErrorCode.NetworkError;
			yield break;
		}

		byte[] data = task.Result;
		if( md5 != null && !string.Equals( Convert.ToHexString( MD5.HashData( data ) ), md5, StringComparison.OrdinalIgnoreCase ) )
		{
			UnityEngine.Debug.Log( string.Format( "MD5 of {0} does not match", url ) );
			result.value_0 = DownloadTaskErrorCode.Md5Dismatch;
			yield break;
		}

		result.value_0 = DownloadTaskErrorCode.None;
		result.value_1 = data;
	}
}
