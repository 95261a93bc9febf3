/*
 * Passes sign-in, billing, push and country queries straight to WMUPlatform, and turns the game's
 * notification calls into LocalNotification ones. The class holds no state.
 */
using System;
using UnityEngine;

/// <summary>
/// The game's facade over the channel SDK (sign-in, billing, push) and the device's local
/// notifications; every method is static.
/// </summary>
public class ChannelSdkManager
{
	public static void Init(string config)
	{
		WMUPlatform.Init(config);
	}

	public static WMUPlatform.RESULT Login()
	{
		return WMUPlatform.Login();
	}

	public static void Logout()
	{
		WMUPlatform.Logout();
	}

	public static void Pay(string order)
	{
		WMUPlatform.RESULT result = WMUPlatform.Pay(order);
		// The payment result is only logged, not returned to the caller.
		Debug.Log("ChannelSdkManager.Pay: " + result);
	}

	public static void CallCustomizedFunc(string param)
	{
		WMUPlatform.CallCustomizedFunc(param);
	}

	public static string GetCountry()
	{
		return WMUPlatform.GetCountry();
	}

	public static bool IsSDKDebugModeEnabled()
	{
		return WMUPlatform.IsSDKDebugModeEnabled();
	}

	public static void GamePushInit()
	{
		WMUPlatform.PushInit();
	}

	public static void SubscribePushTopic(string topic)
	{
		WMUPlatform.SubscribeTopic(topic);
	}

	public static void UnSubscribePushTopic(string topic)
	{
		WMUPlatform.UnSubscribeTopic(topic);
	}

	public static string GetPushToken()
	{
		return WMUPlatform.GetPushToken();
	}

	/// <summary>
	/// Shows message at fireTime; when repeat is not 0 it shows again every repeatSeconds. color is
	/// 0xRRGGBB.
	/// </summary>
	public static void SendLocalNotification(int id, string message, DateTime fireTime, int repeat, long repeatSeconds, int color = 0, bool sound = true, bool vibrate = true, bool lights = true, LocalNotification.Action[] actions = null)
	{
		// The delay is measured from the local clock now, so a fire time already past gives a
		// negative delay.
		TimeSpan delay = fireTime - DateTime.Now;
		// Each byte cast keeps the low eight bits of its shift, so 0x336699 gives red 0x33, green
		// 0x66 and blue 0x99, always fully opaque.
		Color32 bgColor = new Color32((byte)(color >> 16), (byte)(color >> 8), (byte)color, 255);
		// Any non-zero repeat, negative included, picks the repeating form, with repeatSeconds as
		// its interval.
		if (repeat != 0)
			LocalNotification.SendRepeatingNotification(id, delay, TimeSpan.FromSeconds(repeatSeconds), string.Empty, message, bgColor, sound, vibrate, lights, string.Empty, null, "default", actions);
		else
			LocalNotification.SendNotification(id, delay, string.Empty, message, bgColor, sound, vibrate, lights, string.Empty, null, "default", actions);
	}

	public static void ClearLocalNotifications(int[] ids)
	{
		// Each id is cancelled in turn, and a null array throws.
		foreach (int id in ids)
			LocalNotification.CancelNotification(id);
	}
}
