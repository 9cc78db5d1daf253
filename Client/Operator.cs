/*
 * Drives client startup as a Unity MonoBehaviour. The Start coroutine sets platform flags, picks
 * the screen orientation from the physical size of the short side, then runs initialisation steps
 * with a frame between each so the loading text can draw. CheckUpdate follows: it prompts when an
 * update exists, otherwise starts asynchronous Shop initialisation, which retries from its
 * callback until Shop reports initialised. LateUpdate repeats the check every 60 seconds until the
 * user defers. The class also fills the shop login form, in token or user and password mode, and
 * keeps framework log lines in FWLogs when marker files exist.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Coffee.Business;
using Coffee.Common;
using Shark;
using Shark.Common;

public class Operator : MonoBehaviour
{
    /// <summary>
    /// Set from Application.persistentDataPath at the start of Start; DevModeInit reads marker
    /// files from it, so it must run afterwards.
    /// </summary>
    public static string WorkPath;
    #region registretion auto update

    public static string SAppVersionName; 
    public string AppVersionName;
    public MGUI guiMan;
    public GestureManager gesMan;

    /// <summary>
    /// Once true, LateUpdate stops the periodic checks; nothing in this class sets it back to
    /// false.
    /// </summary>
    public bool updateNextTime = false;
    /// <summary>
    /// RealTime time of the next automatic update check; 0 until CheckUpdate first runs, which
    /// keeps LateUpdate idle during startup.
    /// </summary>
    public float nextCheckUpdate;
    #endregion

    #region registretion login
    public GameObject grShopLogin;
    public GameObject buttSwitchToken;
    public KBBox kbBoxUser;
    public KBBox kbBoxPass;
    /// <summary>
    /// Chooses between the generated slave token and typed credentials on the login form;
    /// SwitchToken toggles it.
    /// </summary>
    private bool useToken = true;
    #endregion


    public static bool isOnPC = false;
    public static bool isOnIOS = false;
    public static float iOSVersion = -1f;

    public static bool DevModeEnabled = false;
    public static bool LogInfos = false;
    /// <summary>
    /// Collected framework log lines, filled by FrameWorkOnLog only in dev mode.
    /// </summary>
    public static List<string> FWLogs = new List<string>();


    public IEnumerator Start()
    {
        WorkPath = Application.persistentDataPath;
        Application.targetFrameRate = 60;
        isOnIOS = Application.platform == RuntimePlatform.IPhonePlayer;
        // Any platform other than Android or iPhone counts as PC, including the editor.
        isOnPC = Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer;

        #region registretion _ opts
        SAppVersionName = AppVersionName;
        PlayerPrefs.DeleteKey("savedCurrencyIndex");
        bool portrait = true;
        Screen.fullScreen = false;

        //auto detect portrait/landscape
        MGUI.dpi = DisplayMetrics.DensityDPI;
        int fewerPixelsSide = Screen.width > Screen.height ? Screen.height : Screen.width;
        // A density outside 30 to 1000 is not used, and the device stays portrait.
        if (MGUI.dpi > 30 && MGUI.dpi < 1000)
        {
            // Physical length of the short side; for example 1200 pixels at 240 dpi is 5 inches,
            // which is over 4 and selects landscape.
            float fewerInchSide = fewerPixelsSide / MGUI.dpi;
            if (fewerInchSide > 4f)
            {
                portrait = false;
            }
            Debug.Log("fewerInchSide: " + fewerInchSide + " inches");
        }
        if (portrait)
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
        else
        {
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }

        SysInfo();
        HideShopLogin();

        MA.SessionsAbs++;
        MGUI.Loading("...");
        yield return new WaitForFixedUpdate();

        MA.Initialization();
        MGUI.Loading(Localization.Get("Ld-Initializing"));
        yield return new WaitForFixedUpdate();

        guiMan.GuiInit();
        // Waits frame by frame until GUI initialisation moves UIState away from None, so
        // CheckUpdate runs only once the prompt and loading UI exist.
        while (MGUI.UIState == GUIState.None)
        {
            yield return new WaitForFixedUpdate();
        }

        MGUI.Loading(Localization.Get("Ld-Connecting"));
        MGUI.LastShopState = ShopDisplayStates.None;

        yield return new WaitForFixedUpdate();

        CheckUpdate();
    }
    #endregion

    private void SysInfo()
    {
        Debug.Log(System.Environment.OSVersion.Platform + " " + SystemInfo.operatingSystem + " MGUI.dpi " + MGUI.dpi);
}

    #region auto update
    public void CheckUpdate()
    {
        bool init = Shop.Initialised;

        // Scheduling the next check first means LateUpdate calls this again 60 seconds later
        // whichever branch runs.
        nextCheckUpdate = RealTime.time + 60f;

        if (Updator.UpdateAvailable)
        {

            MGUI.LoadingDone();
            MGUI.UIState = GUIState.PromptUpdate;
            // The prompt title shows the update file name without its ".apk" extension.
            string url = Path.GetFileName(Updator.LastUpdatePath).Replace(".apk", string.Empty);
            if (init)
            {
                // When Shop is already running, the prompt uses the regular detail text; before
                // initialisation it passes false and the forced-update text. The button calls
                // UpdateNow on this object by name.
                MGUI.Prompt(true, Localization.Get("str-HasUpdateTitle") + "\n" + url, Localization.Get("str-HasUpdateDetail"), new string[] { Localization.Get("bt-UpdateNow") }, new MonoBehaviour[] { this }, new string[] { "UpdateNow" });
                
            }
            else
            {
                MGUI.Prompt(false, Localization.Get("str-HasUpdateTitle") + "\n" + url, Localization.Get("str-HasUpdateDetailForce"), new string[] { Localization.Get("bt-UpdateNow") }, new MonoBehaviour[] { this }, new string[] { "UpdateNow" });
                
            }
        }
        else
        {
            // With an update pending, this branch is skipped, so Shop initialisation waits until
            // no update is reported.
            if (!Shop.Initialised)
            {
                ShopInit();
            }
        }
    }

    public void UpdateNow()
    {
        Application.OpenURL(Updator.LastUpdatePath);
        Application.Quit();
    }

    /// <summary>
    /// Before Shop is initialised, cancelling just checks again, which shows the prompt again if
    /// the update is still there; afterwards it closes the prompt and stops further checks.
    /// </summary>
    public void CancelUpdate()
    {
        if (!Shop.Initialised)
        {
            CheckUpdate();
        }
        else
        {
            MGUI.UIStatesList.Remove(GUIState.PromptUpdate);
            guiMan.GO_Prompt.Hide();
            updateNextTime = true;
        }
    }

    private void LateUpdate()
    {
        if (updateNextTime)
        {
            return;
        }
        if (nextCheckUpdate > 0 && RealTime.time > nextCheckUpdate)
        {
            CheckUpdate();
        }
    }
    #endregion

    #region shop init
    private void ShopInit()
    {
        if (!Shop.Initialised)
        {
            Log.SingletonLoggedHandler = FrameWorkOnLog;
            Shop.Lock(Localization.Get("Ld-Connecting"));
            Shop.InitialiseASync(ShopInitCBk);
        }
    }

    /// <summary>
    /// On failure it unlocks first because ShopInit locks again, then retries with no limit on
    /// attempts.
    /// </summary>
    private void ShopInitCBk(bool result)
    {
        if (!Shop.Initialised)
        {
            Shop.Unlock();
            ShopInit();
            return;
        }
        else
        {
            MGUI.Loading(Localization.Get("Ld-InitFinalizing"));
            Shop.Unlock();
        }
    }
    #endregion

    #region devLogs
    public static void DevModeInit()
    {
        #region devModeEnabled
        // Dev mode and info logging are switched on only by the presence of these files in
        // WorkPath.
        DevModeEnabled = File.Exists(Path.Combine(WorkPath, "debug.txt"));
        #endregion
        #region info
        LogInfos = File.Exists(Path.Combine(WorkPath, "info.txt"));
        #endregion
    }

    /// <summary>
    /// Lines are dropped outside dev mode, and Info lines also without the info marker; longer
    /// messages are cut to their first 512 characters.
    /// </summary>
    public static void FrameWorkOnLog(Type creator, LogTypes type, string message)
    {
        if (!DevModeEnabled)
        {
            return;
        }
        if (!LogInfos && type.Equals(LogTypes.Info))
        {
            return;
        }

        if (message.Length > 512)
        {
            FWLogs.Add(message.Remove(512));
        }
        else
        {
            FWLogs.Add(message);
        }
    }

    public static void FrameWorkOnLog(string topic, string trace, LogTypes type, string message)
    {
        if (!DevModeEnabled)
        {
            return;
        }
        if (!LogInfos && type.Equals(LogTypes.Info))
        {
            return;
        }

        // Only cut messages get the topic and trace prepended; shorter ones are stored as the bare
        // message.
        if (message.Length > 512)
        {
            FWLogs.Add(topic + "\n" + trace + "\n" + message.Remove(512) + "\n");
        }
        else
        {
            FWLogs.Add(message);
        }
    }
    #endregion

    #region login server button
    private void OnApplicationQuit()
    {
        Shop.Stop();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // On regaining focus with a table open, that table is unlocked asynchronously.
        if (hasFocus && MGUI.CurTable != null)
        {
            UnityEngine.Debug.Log("UNLOCK from PAUSED");
            Table.UnlockASync(MGUI.CurTable);
        }
    }
    #endregion

    #region shop login
    public void ShowShopLoginInput()
    {
        MGUI.LoadingDone();
        // The form opens only while Shop reports not logged in.
        if (Shop.DisplayState != ShopDisplayStates.ShopNotLoggedIn)
        {
            return;
        }
        MGUI.UIState = GUIState.ShopLogin;
        bool slaveModeReady = Shop.IsSlaveModeReady;
        buttSwitchToken.SetActive(slaveModeReady);
        if (useToken && slaveModeReady)
        {
            string sToken = Shop.GenerateSlaveToken();
            Debug.Log("token " + sToken);

            // Token mode puts the generated token into every text field of the user box and
            // disables its collider so it can't be edited.
            kbBoxUser.strDefault = kbBoxUser.strVal = kbBoxUser.strDisp = kbBoxUser.lb.text = sToken;
            kbBoxUser.hadInteraction = true;
            kbBoxUser.StringToDATAthenDISPLAY();
            kbBoxUser.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            kbBoxUser.strDefault = Localization.Get("slg-inp-User");
            kbBoxUser.strDisp = kbBoxUser.lb.text = kbBoxUser.strDefault;
            kbBoxUser.ReSet();
            kbBoxUser.GetComponent<BoxCollider>().enabled = true;
        }
        kbBoxPass.ReSet();
        MGUI.LoadingDone();
        grShopLogin.SetActive(true);
    }

    public void SwitchToken()
    {
        useToken = !useToken;
        ShowShopLoginInput();
    }

    public void HideShopLogin()
    {
        grShopLogin.SetActive(false);
        MGUI.UIStatesList.Remove(GUIState.ShopLogin);
    }

    public void ShopLogin()
    {
        Debug.Log("SHOP DO LOGIN");
        guiMan.buttShowShopLogin.SetActive(false);
        // Spaces and newlines are stripped from both fields before the empty check, so
        // whitespace-only input counts as empty.
        string sUser = kbBoxUser.strVal.Replace(" ", string.Empty).Replace("\n", string.Empty);
        string sPass = kbBoxPass.strVal.Replace(" ", string.Empty).Replace("\n", string.Empty);
        if (string.IsNullOrEmpty(sUser) || string.IsNullOrEmpty(sPass))
        {
            MGUI.Toast(ToastType.Overide, 2f, Localization.Get("Tst-NoLoginInfo"));
            return;
        }
        MGUI.UICloseKeyBoard();
        grShopLogin.SetActive(false);
        MGUI.Loading(Localization.Get("Ld-LoggingIn"));
        MGUI.LastShopState = ShopDisplayStates.Loading;
        if (Shop.IsSlaveModeReady && useToken)
        {
            // Slave mode is enabled synchronously with the token as user, and its result goes
            // straight to the same callback the server login uses.
            CBkLoginResult(Shop.EnableSlaveMode(sUser, sPass));
            return;
        }
        else
        {
            Shop.ServerLoginASync(sUser, sPass, CBkLoginResult);
        }
    }

    private void CBkLoginResult(bool result)
    {
        Debug.Log("<color=magenta><b>Login result: " + result + "</b></color>");
        if (!result)
        {
            MGUI.Toast(ToastType.Overide, 2f, Localization.Get("Tst-LoginFailed"));
            MGUI.Loading(Localization.Get("str-GettingData"));
        }
        else
        {
            MGUI.Loading(Localization.Get("Ld-ShopLoggedIn"));
            Debug.Log(MGUI.LastShopState + "_" + Shop.DisplayState);
        }
    }

    public void ShopRegister()
    {
        Application.OpenURL("http://shop.example/register.html");
    }

    #endregion
}
