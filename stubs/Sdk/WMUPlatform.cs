// Stand-in for the channel SDK (sign-in, billing, push). It signs nobody in and answers every
// payment unpaid; only an explicit call to Answer (made by a test) sets another answer. Push topics
// are kept as given, and push init makes a token that it keeps; the country is the machine's region.
using System.Collections.Generic;
using System.Globalization;

public class WMUPlatform
{
    public enum RESULT
    {
        SUCCESS,
        FAILED
    }

    public static string config;
    public static bool debugMode;
    public static bool loggedIn;
    public static bool pushInited;
    public static string pushToken;
    public static readonly List<string> payments = new List<string>();
    public static readonly List<string> customCalls = new List<string>();
    public static readonly HashSet<string> pushTopics = new HashSet<string>();
    static RESULT loginAnswer = RESULT.FAILED;
    static RESULT payAnswer = RESULT.FAILED;

    public static void Answer(RESULT login, RESULT pay)
    {
        loginAnswer = login;
        payAnswer = pay;
    }

    public static void Init(string cfg)
    {
        config = cfg;
    }

    public static RESULT Login()
    {
        loggedIn = loginAnswer == RESULT.SUCCESS;
        return loginAnswer;
    }

    public static void Logout()
    {
        loggedIn = false;
    }

    public static RESULT Pay(string order)
    {
        payments.Add(order);
        return payAnswer;
    }

    public static void CallCustomizedFunc(string param)
    {
        customCalls.Add(param);
    }

    public static string GetCountry()
    {
        return RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }

    public static bool IsSDKDebugModeEnabled()
    {
        return debugMode;
    }

    public static void PushInit()
    {
        pushInited = true;
        pushToken = pushToken ?? System.Guid.NewGuid().ToString("N");
    }

    public static void SubscribeTopic(string topic)
    {
        pushTopics.Add(topic);
    }

    public static void UnSubscribeTopic(string topic)
    {
        pushTopics.Remove(topic);
    }

    public static string GetPushToken()
    {
        return pushToken;
    }
}
