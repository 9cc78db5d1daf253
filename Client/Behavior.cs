/*
 * Shows device network details and the app version on NGUI labels. SysInfoLabel hands its label to
 * SysInfoWorker.Dank, which adds it to a static list shared by all labels and writes the values
 * cached so far. Dank also asks AndroidNativeUtility to load network info. When
 * ActionNetworkInfoLoaded fires, the handler refreshes the cached SSID and IP, unsubscribes itself
 * and redraws every registered label.
 */
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using Coffee;
using Coffee.Networking;

public class SysInfoLabel:MonoBehaviour
{
    private UILabel label;

    private void OnEnable()
    {
        if (!label)
        {
            label = gameObject.GetComponent<UILabel>();
        }
        SysInfoWorker.Dank(label);

        // DrawInfos rewrites every registered label when network info arrives, so this host line
        // lasts only until then.
        label.text += "\nhost:" +Client.HostAddress;
    }

    void OnClick() {
        IPEndPoint EP;
    }

    /// <summary>
    /// Expects exactly "ip:port". An IPv6 address contains colons, splits into more than two parts
    /// and returns null. NumberStyles.None rejects a sign or surrounding spaces in the port.
    /// </summary>
    public static IPEndPoint CreateIPEndPoint(string endPoint)
    {
        string[] ep = endPoint.Split(':');
        if (ep.Length != 2) { UnityEngine.Debug.Log("Invalid endpoint format");return null; }
        IPAddress ip;
        if(!IPAddress.TryParse(ep[0], out ip)) { UnityEngine.Debug.Log("Invalid ip-adress"); return null; }
        int port;
        if(!int.TryParse(ep[1], System.Globalization.NumberStyles.None, System.Globalization.NumberFormatInfo.CurrentInfo, out port)) { UnityEngine.Debug.Log("Invalid port"); return null; }
        return new IPEndPoint(ip, port);
    }
}

public class SysInfoWorker
{
    static bool Danking = false;
    public static string SSID = string.Empty, IP = string.Empty;
    static List<UILabel> labels = new List<UILabel>();

    public static void Dank(UILabel label)
    {
        label.text = "v:" + Operator.SAppVersionName;
        if (!labels.Contains(label)) { labels.Add(label); }
        SA_Singleton<AndroidNativeUtility>.instance.LoadNetworkInfo();
        AndroidNativeUtility.ActionNetworkInfoLoaded += HandleActionNetworkInfoLoaded;
        Danking = true;
        DrawInfos();
    }
    static void HandleActionNetworkInfoLoaded(AN_NetworkInfo info)
    {
        string data = string.Empty;
        data += "IpAddress: " + info.IpAddress + " \n";
        // Both caches are emptied first. IP then gets one line per address of the local host's DNS
        // entry, not the address reported in info.
        SSID = IP = string.Empty;
        SSID += info.SSID;
        foreach (IPAddress IP in System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList)
        {
            SysInfoWorker.IP += IP.ToString() + "\n";
        }
        data += "SSID: " + info.SSID + " \n";
        data += "IpAddress: " + info.IpAddress + " \n";
        data += "LinkSpeed: " + info.LinkSpeed + " \n";
        data += "NetworkId: " + info.NetworkId + " \n";
        UnityEngine.Debug.Log(data);
        AndroidNativeUtility.ActionNetworkInfoLoaded -= HandleActionNetworkInfoLoaded;
        SysInfoWorker.DrawInfos();
        Danking = false;
    }

    private static void DrawInfos()
    {
        for(int i = 0; i < labels.Count; i++) {
            labels[i].text = string.Empty;
            // Quote characters are removed, so a cached SSID stored in quotes prints without them.
            if (!string.IsNullOrEmpty(SSID)) { labels[i].text += "wifi:" + SSID.Replace("\"", string.Empty) + "\n"; }
            if (!string.IsNullOrEmpty(IP)) { labels[i].text += "ip:" + IP + "\n"; }
            labels[i].text += "v:" + Operator.SAppVersionName;
        }
    }
}
