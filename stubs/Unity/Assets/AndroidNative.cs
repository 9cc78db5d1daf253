// Stand-in for Stan's Assets "Android Native" (SA_Singleton, AndroidNativeUtility, AN_NetworkInfo): only the members the client scripts call.
using System;
#pragma warning disable 67 // the event is never raised off Android

/// <summary>One shared instance of T.</summary>
public class SA_Singleton<T> where T : new()
{
    static T mInstance;
    public static T instance { get { if (mInstance == null) mInstance = new T(); return mInstance; } }
}

/// <summary>Android device queries. Off Android the network info is never reported.</summary>
public class AndroidNativeUtility
{
    public static event Action<AN_NetworkInfo> ActionNetworkInfoLoaded;

    /// <summary>Asks Android for the Wi-Fi info; nothing answers on this machine.</summary>
    public void LoadNetworkInfo() { }
}

/// <summary>Wi-Fi details reported by Android.</summary>
public class AN_NetworkInfo
{
    public string IpAddress = string.Empty;
    public string SSID = string.Empty;
    public int LinkSpeed;
    public int NetworkId;
}
