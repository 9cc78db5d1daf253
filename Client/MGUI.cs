/*
 * Drives the whole client UI from one scene object: GuiInit stores this instance and key widgets
 * in statics, initializes every view and picks a texture format, after which LateUpdate polls each
 * frame for width changes, shop state, alerts and queued requests. Navigation is a stack of
 * GUIState values in UIStatesList; setting UIState pushes a state and DoGoBack hides the top view
 * and pops it, never popping ViewT. Static methods such as UIGoBack, Prompt, Toast and Loading
 * only set flags or current values, so any script can call them and the work happens later on this
 * instance or in the views that read those fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Coffee.Business;
using Coffee.Data;
using Coffee.Common;

public class MGUI : MonoBehaviour
{
	public Operator op;
	public GO_Action go_Action;
	public GO_StaffPinPad go_StaffPinPad;
	public GO_Bar go_Bar;
	public GO_FinishedDatesOrders go_FinishedDatesOrders;
	public GO_FinishedOrderSum go_FinishedOrderSum;
	public GO_TableGroups go_TableGroups;
	public GO_MenuGroups go_MenuGroups;
	public GO_PrintGroups go_PrintGroups;
	public GO_ShopLogOut go_ShopLogOut;
	public GO_Weighting go_Weighting;
	public GO_Guides go_Guides;
	public GO_AppSettings go_AppSettings;
	public GO_MenuItemDetail go_MenuItemDetail;
	public GO_CheckOut go_CheckOut;
	public GO_EditorItem go_EditorItem;
	public GO_EditorOrder go_EditorOrder;
	public GO_TableOrder go_TableOrder;
	//------
	public static MGUI mgui;

	//------
	// States Control
	public static Table CurTable = null;
	/// <summary>
	/// CurOrder is read by MCheck's edit, delete and checkout checks; a null order makes CanDelete
	/// and CanEditOrder refuse.
	/// </summary>
	public static Order CurOrder = null;
	public static DateTime CurDate;
	/// <summary>
	/// InTransition blocks DoGoBack while a view changes; LateUpdate clears it once RealTime.time
	/// passes EndTransitionAt, and the instant cases in DoGoBack clear it themselves.
	/// </summary>
	public static bool InTransition = false;
	public ViewTable viewTables;
	public ViewMenu viewMenu;
	public KBInput kbInput;
	public KBSearch kbSearch;
	public TransitionTableOperations transTableOp;

	public UIWidget whole;
	/// <summary>
	/// Static copy of whole set in GuiInit and read by WideScreen, SearchVisible and
	/// CheckResolutionChange, so it is null until GuiInit runs.
	/// </summary>
	public static UIWidget whl;
	/// <summary>
	/// Chosen once in GuiInit from the running platform.
	/// </summary>
	public static TextureFormat TextureFormat;

	//------
	//GUI managment
	public UnityEngine.Camera uiCam;
	public Camera bgCam;
	public UIRoot uiRoot;
	public static UIRoot sUIRoot;
	public static ulong TrashTableID = 0;
	public MyColors myColors;
	/// <summary>
	/// Each gets Init during GuiInit and a ResolutionChanged message whenever the root widget width
	/// changes.
	/// </summary>
	public GraphicalObject[] allGraphicalObjects;

	public static float EndTransitionAt = 0.0f;
    /// <summary>
    /// UIStateChanged is raised by the UIState setter and DoGoBack and consumed by LateUpdate to
    /// refresh the back button; WatingGoBack queues a DoGoBack for the next LateUpdate.
    /// </summary>
    public static bool UIStateChanged = false,
        WatingGoBack = false;
    /// <summary>
    /// Private request flags set by the static UI methods below and cleared in LateUpdate right
    /// after their action runs.
    /// </summary>
    private static bool WatingGoBackCallBack = false,
        WatingCloseKeyBoard = false,
        WatingCloseSearch = false;

    /// <summary>
    /// Navigation history, oldest first; the last entry is the current state.
    /// </summary>
    public static List<GUIState> UIStatesList = new List<GUIState>();

    public static GUIState UIStateEarlier
    {
        get
        {
            // Returns the state under the top, e.g. [Inited, ViewT, ViewM] gives ViewT; with one
            // entry it returns that entry, and with none UnInit.
            if (UIStatesList.Count > 1)
                return UIStatesList[UIStatesList.Count - 2];
            else
                if (UIStatesList.Count == 1)
                    return UIStatesList[UIStatesList.Count - 1];
                else
                    return GUIState.UnInit;
        }
    }

    public static GUIState UIState
    {
        get
        {
            if (UIStatesList.Count > 0)
                return UIStatesList[UIStatesList.Count - 1];
            else
                return GUIState.UnInit;
        }

        set
        {
            // Only pushes when the value differs from the top, so setting the same state twice
            // adds one entry; the same state can still appear further down, which DoGoBackCallBack
            // later collapses.
            if (UIStatesList.Count == 0 || UIStatesList[UIStatesList.Count - 1] != value)
            {
                UIStatesList.Add(value);
                UIStateChanged = true;
            }
        }
    }

	//------
	public UILabel lbVersionA, lbVersionB, lbVersionC;
	private bool isAlerting = false;
	/// <summary>
	/// RealTime.time after which CheckAlert replays the alert sound.
	/// </summary>
	private float nextSoundAlert = 0.0f;

	//------
	//alert things
	public AudioSource alertAS;

	//------
	//last value holder
	private int LastWW;
    // ResolutionChanged Manager
    // and
    // Statebased things, init
    public List<GameObject> allViews = new List<GameObject>();
    /// <summary>
    /// Shop state seen at the previous poll; CheckUpdateShopState compares against it and updates
    /// it only after acting on a change.
    /// </summary>
    public static ShopDisplayStates LastShopState = ShopDisplayStates.Waiting;

    //------
    //dpi
    public static float dpi = 1.0f;

	//------
	//responsive design
	public static bool WideScreen
	{
		get
		{
			// Uses the root widget width, so GuiInit must have run; widths above 1125 count as
			// wide.
			return whl.width > 1125;
		}
	}

	public void GuiInit()
	{
		// Runs once: UIState stays UnInit only until the end of this block, and
		// CheckUpdateShopState keeps calling GuiInit until then.
		if (UIState == GUIState.UnInit)
		{
			// Statics are filled before any view Init runs, so views can reach mgui, the colors in
			// MC and whl during their own Init.
			mgui = this;
			myColors.Init();
			whl = whole;
			sUIRoot = uiRoot;
            // The status-bar camera is off by default and only turned on for iOS 7 or later.
            bgCam.gameObject.SetActive(false);
            if (Operator.isOnIOS)
            {
                Operator.iOSVersion = -1f;
                // Takes the major version from the OS string: "iPhone OS 7.1" becomes "7.1", then
                // "7", giving 7; if that part does not parse, TryParse leaves 0 and the camera
                // split below is skipped.
                string verStr = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
                float.TryParse(verStr.Split('.')[0], out Operator.iOSVersion);
                Debug.Log("iOSVersion" + Operator.iOSVersion);

                int statusBarHeight = DisplayMetrics.StatusBarHeight;

                //enable status bar sec cam
                if (Operator.iOSVersion >= 7)
                {
                    bgCam.gameObject.SetActive(true);
                    // Screen rects start at the bottom-left, so the UI camera gets everything
                    // below the status bar and bgCam the strip on top; with a 2048 pixel high
                    // screen and a 40 pixel bar, UI covers 0 to 2008 and bgCam 2008 to 2048.
                    uiCam.pixelRect = new Rect(0, 0, Screen.width, Screen.height - statusBarHeight);
                    bgCam.pixelRect = new Rect(0, Screen.height - statusBarHeight, Screen.width, statusBarHeight);
                }
            }

            // Baseline width for CheckResolutionChange.
            LastWW = Screen.width;
            for (int i = 0; i < allViews.Count; i++)
            {
                // Views receive Init by message, so a view without an Init method is skipped
                // without error.
                allViews[i].SendMessage("Init", SendMessageOptions.DontRequireReceiver);
            }
            for (int i = 0; i < allGraphicalObjects.Length; i++)
            {
                allGraphicalObjects[i].Init();
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                TextureFormat = TextureFormat.PVRTC_RGB4;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                TextureFormat = TextureFormat.ETC_RGB4;
            }
            else
            {
                TextureFormat = TextureFormat.RGB24;
            }
			// Set last so the state becomes Inited only after every view and object has been
			// initialized.
			UIState = GUIState.Inited;
		}
	}

	//------
	//GUI API
	public static void UIGoBack()
	{
		// These static requests only raise flags; the matching Do method runs on the MGUI instance
		// in the next LateUpdate, so they can be called without a reference to it.
		WatingGoBack = true;
	}	
	public static void UIGoBackCallBack()
	{
		WatingGoBackCallBack = true;
	}
	public static void UICloseKeyBoard()
	{
		WatingCloseKeyBoard = true;
	}
	void DoCloseKeyBoard()
	{
		kbInput.CloseKeyBoard();
		// An open search panel is closed along with the keyboard, and InTransition is cleared with
		// it.
		if (SearchVisible)
		{
			InTransition = false;
			DoCloseSearch();
		}
	}
	public static void UICloseSearch()
	{
		WatingCloseSearch = true;
	}
	void DoCloseSearch()
	{
		kbSearch.Hide();
	}
	//------
	void LateUpdate()
	{
		// Order each frame: layout, shop state and alerts first, then queued requests in a fixed
		// order, so a go-back runs before its callback and before keyboard and search closing.
		CheckResolutionChange();
		//---
		CheckUpdateShopState();
		//--
		CheckAlert();
		//---
		if (WatingGoBack || UnityEngine.Input.GetKeyUp(KeyCode.Escape))
		{
			DoGoBack();
			WatingGoBack = false;
		}
		if (WatingGoBackCallBack)
		{
			DoGoBackCallBack();
			WatingGoBackCallBack = false;
		}
		if (WatingCloseKeyBoard)
		{
			DoCloseKeyBoard();
			WatingCloseKeyBoard = false;
		}
		if (WatingCloseSearch)
		{
			DoCloseSearch();
			WatingCloseSearch = false;
		}
		//UI State Chang
		if (UIStateChanged)
		{
			// The back button is hidden at the table view, the root of navigation, and while the
			// menu is locked.
			buttGoBack.SetActive((UIState != GUIState.ViewT) && !viewMenu.locked);
			//ViewMenu lock
			if (UIState == GUIState.ViewM || UIState == GUIState.ViewGrM)
			{
				if (viewMenu.locked)
					buttGoBack.SetActive(false);
			}
			UIStateChanged = false;
		}
		if (InTransition)
		{
			if (RealTime.time > EndTransitionAt)
			{
				InTransition = false;
			}
		}

		//--- Prompt
        if (CurPrompt != null)
        {
            // A pending prompt is shown again every frame the prompt view is hidden or only
            // initialized, so it keeps appearing while CurPrompt is set.
            if (GO_Prompt.vState == ViewState.Hidden || GO_Prompt.vState == ViewState.Initialized)
            {
                GO_Prompt.Show();   
            }
        }
	}

	private void CheckAlert()
	{
		// While an alert is open the sound repeats every 5 seconds, and Shop is not read again
		// until AcknowledgeAlert clears isAlerting.
		if (isAlerting)
		{
			if (RealTime.time > nextSoundAlert)
			{
				nextSoundAlert = RealTime.time + 5.0f;
				alertAS.Play();
			}
			return;
		}
		if (!Shop.HasAlert)
		{
			return;
		}
		// The warning is logged even for an empty message; an empty message shows nothing and
		// leaves isAlerting false, so the alert is checked again next frame.
		string message = Shop.AlertMessage;
		UnityEngine.Debug.LogWarning("ALERT " + message);
		if (!string.IsNullOrEmpty(message))
		{
			isAlerting = true;
			// The OK button calls AcknowledgeAlert on this component by name.
			MGUI.Prompt(false, string.Empty, message, new string[] { "OK" }, new MonoBehaviour[] { this }, new string[] { "AcknowledgeAlert" });
		}
	}
	/// <summary>
	/// Also called at the start of every DoGoBack, so going back stops the repeating sound.
	/// </summary>
	public void AcknowledgeAlert()
	{
		isAlerting = false;
	}
	void CheckResolutionChange()
	{
		if (whl == null || UIState == GUIState.UnInit)
		{
			return;
		}
		if (whl.width == LastWW)
		{
			return;
		}
		LastWW = whl.width;
		// Pages and graphical objects get ResolutionChanged by message; receivers without that
		// method are ignored.
		for (int i = 0; i < allPages.Length; i++)
		{
			allPages[i].SendMessage("ResolutionChanged", SendMessageOptions.DontRequireReceiver);
		}
		for (int i = 0; i < allGraphicalObjects.Length; i++)
		{
			allGraphicalObjects[i].SendMessage("ResolutionChanged", SendMessageOptions.DontRequireReceiver);
		}
	}
	//------
    private float nextCheckShopState = 0.0f;
    private void CheckUpdateShopState()
    {
        // Before GUI setup this only initializes; shop handling starts on the next frame.
        if (UIState == GUIState.UnInit)
        {
            GuiInit();
            return;
        }
        // Shop state is polled at most once per second of real time.
        if (RealTime.time > nextCheckShopState)
        {
            nextCheckShopState = RealTime.time + 1.0f;

            ShopDisplayStates curShopState = Shop.DisplayState;

            // Handles a change of shop state, and also re-runs every second while no staff is
            // logged in and ViewA is nowhere in the history, so the state's actions repeat until
            // one of those changes.
            if (curShopState != LastShopState || ((Staff.CurrentStaff == null) && (!UIStatesList.Contains(GUIState.ViewA))))
            {
                if (curShopState != LastShopState)
                {
                    // The change is logged, e.g. "waiting -> waitingstafflogin", except inside the
                    // Windows editor.
                    if (Application.platform != RuntimePlatform.WindowsEditor)
                    {
                        UnityEngine.Debug.LogWarning(
                                LastShopState.ToString().ToLowerInvariant() + " -> " +
                                curShopState.ToString().ToLowerInvariant());
                    }
                }

                //------
                if (LastShopState == ShopDisplayStates.KickedOut)
                {
                    // Coming from KickedOut without the action view in the history hides the
                    // kicked-out objects and logs the staff out; WasKickedOut stays true until
                    // KickedOutRestore clears it.
                    if (!UIStatesList.Contains(GUIState.ViewA))
                    {
                        WasKickedOut = true;
                        KickedOutHiding();
                    }
                }
                if (curShopState != ShopDisplayStates.Disconnected)
                {
                    op.HideShopLogin();
                    buttShowShopLogin.SetActive(false);
                }
                //-----
                //Solve by specific event
                if (curShopState != ShopDisplayStates.WaitingStaffLogin)
                {
                    if (UIState == GUIState.ViewA)
                    {
                        go_Action.Hide();
                    }
                }
                switch (curShopState)
                {
                    case ShopDisplayStates.Disconnected:
                        // The login button and waiting text appear only on entering Disconnected,
                        // and the login button not for client-only shops.
                        if (LastShopState != curShopState)
                        {
                            buttShowShopLogin.SetActive(!Shop.IsClientOnly);
                            Loading(Localization.Get("Ld-WaitingForHost"));
                        }
                        break;
                    case ShopDisplayStates.WaitingStaffLogin:
                        LoadingDone();
                        go_Action.Show();
                        op.HideShopLogin();
                        break;
                    case ShopDisplayStates.Waiting:
                        // A shop-provided waiting message is shown on every poll; the default text
                        // only on entering Waiting.
                        if (!string.IsNullOrEmpty(Shop.WaitingMessage))
                        {
                            Loading(Shop.WaitingMessage);
                        }
                        else
                        {
                            if (LastShopState != ShopDisplayStates.Waiting)
                            {
                                Loading(Localization.Get("str-PlsWait"));
                            }
                        }
                        break;
                    case ShopDisplayStates.DevMode:
                        if (!string.IsNullOrEmpty(Shop.ToastMessge))
                        {
                            Toast(ToastType.Overide, Shop.ToastDuration, Shop.ToastMessge);
                        }
                        break;
                    case ShopDisplayStates.KickedOut:
                        // The keypad takes its decimal and group separators from the currency
                        // format here.
                        kbInput.sepeDec = GlobalSettings.NumberFormat.CurrencyDecimalSeparator;
                        kbInput.sepeGr = GlobalSettings.NumberFormat.CurrencyGroupSeparator;

                        op.HideShopLogin();
                        //------
                        Staff[] staffs = Staff.All;
                        // With staff present loading ends and the bar's timeToForceReFresh is set
                        // to 1; with none the action view is hidden, though the null CurrentStaff
                        // check below can show it again.
                        if (staffs.Length > 0)
                        {
                            LoadingDone();
                            this.go_Bar.timeToForceReFresh = 1.0f;
                        }
                        else if (staffs.Length == 0)
                        {
                            this.go_Action.Hide();
                        }
                        if (Staff.CurrentStaff == null)
                        {
                            this.go_Action.Show();
                        }
                        break;
                }//switch
                // Updated last, so every check above compares with the previous poll.
                LastShopState = curShopState;
            }//change
        }
    }


	//------
	// GoBack
	public void DoGoBack()
	{
		// The alert is acknowledged and keyboard or search closed before the transition guard,
		// with InTransition cleared for each, so these always happen on a go-back.
		AcknowledgeAlert();
		if (KeyBoardVisible)
		{
			InTransition = false;
			DoCloseKeyBoard();
		}
		if (SearchVisible)
		{
			InTransition = false;
			DoCloseSearch();
		}
		// A locked menu blocks going back without touching the history.
		if (UIState == GUIState.ViewM && viewMenu.locked)
		{
			InTransition = false;
			return;//cannot go back
		}
		if (InTransition)
		{
			UnityEngine.Debug.LogWarning("<color=orange><b>InTransition, cannot go back</b></color>\n");
			return;
		}
		// Set before the switch; cases that hide instantly clear it again, the others keep it
		// until EndTransitionAt passes.
		InTransition = true;
		switch(UIState)
		{
		case GUIState.GuideQuestions:
			go_Guides.Hide();
			InTransition = false;
			break;
		// Cases that return skip the pop below, so the current state stays on the list.
		case GUIState.PromptUpdate:
			op.CancelUpdate();
			return;
		case GUIState.Prompt:
			GO_Prompt.Hide();
			InTransition = false;
			return;
		case GUIState.ViewA:
			// Without a logged-in staff member the action view cannot be left.
			if (Staff.CurrentStaff == null)
			{
				Toast(ToastType.Overide, 1.0f, Localization.Get("Tst-NotLoggedIn"));
				InTransition = false;
				return;
			}
			go_Action.Hide();
			break;
		
		case GUIState.ViewAPinPad:
			go_StaffPinPad.Hide();
			InTransition = false;
			break;
		case GUIState.ViewOrder:
			// Leaving an order opened from a searched menu clears both the table and the menu
			// search text.
			if ((UIStatesList.Contains(GUIState.ViewM)) && (!string.IsNullOrEmpty(viewMenu.curSearch)))
			{
				viewTables.curSearch = string.Empty;				
				viewMenu.SearchReset(null);
			}
			go_TableOrder.TryToHide();
			if (ShowMenuGroupsWithMenu)
				go_MenuGroups.Hide();
			InTransition = false;
			return;
		case GUIState.ViewOrderSum:
			go_TableOrder.CloseOrderSum();
			InTransition = false;
			return;//dont remove the view preview the sum
		case GUIState.ViewM:
			viewMenu.Hide();
			viewTables.Show();
			break;
		case GUIState.ViewGrT:
			go_TableGroups.Hide();
			break;
		case GUIState.ViewGrM:
			go_MenuGroups.Hide();
			break;
		case GUIState.ViewGrP:
			go_PrintGroups.Hide();
			break;
		case GUIState.EditorItem:
			go_EditorItem.Hide();
			break;
		case GUIState.EditorOrder:
			go_EditorOrder.Hide();
			break;
		case GUIState.ViewCheckOut:
			go_CheckOut.Hide();
			break;
		case GUIState.ShopLogOut:
			go_ShopLogOut.Hide();
			break;
		case GUIState.Weighting:
			go_Weighting.Hide();
			break;
		case GUIState.ViewFODates:
			
				go_FinishedDatesOrders.Hide();
			break;
		case GUIState.ViewFO:
			go_FinishedDatesOrders.HideFO();
			InTransition = false;
			break;
		case GUIState.ViewFOSum:
			go_FinishedOrderSum.Hide();
			InTransition = false;
			break;
		case GUIState.ViewMenuItemDetail:
			go_MenuItemDetail.Hide();
			InTransition = false;
			break;
		case GUIState.ViewSettings:
			go_AppSettings.Hide();
			break;
		case GUIState.TableOpChossing:
			transTableOp.HideTableOpChosing();
			break;
		case GUIState.TableOpSplitting:
			transTableOp.HideTableSplitting();
			break;
		}
		// Pops the top after a break case, but ViewT is never removed, so repeated go-backs stop
		// at the table view.
		if (UIStatesList.Count > 0)
		{
			if (UIStatesList[UIStatesList.Count - 1] != GUIState.ViewT)
			{
				UIStatesList.RemoveAt(UIStatesList.Count - 1);
			}
		}
		UIStateChanged = true;
	}
	public void DoGoBackCallBack()
	{
		// With BackUntilTable set, each callback queues another go-back until ViewT is on top,
		// then clears the flag and rebinds the table view.
		InTransition = false;
		if (BackUntilTable)
		{
			if (UIState != GUIState.ViewT)
			{
				UIGoBack();
			}
			else
			{
				BackUntilTable = false;
				viewTables.BindData();
			}
		}
		//---
		List<GUIState> nLists = new List<GUIState>();
		for (int i = 0; i < UIStatesList.Count; i++)
		{
			if (!nLists.Contains(UIStatesList[i]))
			{
				nLists.Add(UIStatesList[i]);
			}
		}
		UIStatesList.Clear();
		UIStatesList = nLists;
	}
	//------
	//------
	//prompt, toast, loading

    //gMessage can has a "" prefix to not to translate
	public static void Prompt(string gMessage, string gDetail)
	{
		// NewPrompt marks that a fresh CurPrompt is waiting; each call replaces the previous
		// CurPrompt.
		NewPrompt = true;
        CurPrompt = new Adapter_Prompt(gMessage, gDetail);        
	}
	public static void Prompt(bool gHasCancel, string gMessage, string gDetail, string[] gButtTitles, MonoBehaviour[] gTargets, string[] gMethods)
	{
		// gTargets and gMethods pair with the button titles; CheckAlert passes one OK button, this
		// component and "AcknowledgeAlert".
		NewPrompt = true;
        CurPrompt = new Adapter_Prompt(gHasCancel, gMessage, gDetail, gButtTitles, gTargets, gMethods);
	}
	//------
	public static void Toast(ToastType gType, float gDuration, string gMessage)
	{
		// Only the latest toast is kept in CurToast.
		NewToast = true;
		CurToast = new AToast(gType, gDuration, gMessage);
	}
	public static void ClearToast()
	{
		// Replaces the toast with an empty zero-duration one without raising NewToast.
		CurToast = new AToast(ToastType.Overide, 0.0f, string.Empty);
	}
	public static void Loading(string gMessage)
	{
		// The loading text and its stop request are separate flags; LoadingDone leaves CurLoading
		// as it is.
		NewLoading = true;
		CurLoading = gMessage;
	}
	public static void LoadingDone()
	{
		StopLoading = true;
	}
	//------
	//------
	//
	public static void LogWarning(string message)
	{
		// Rich-text tags show the message in magenta bold in the Unity console.
		UnityEngine.Debug.LogWarning("<color=magenta><b> #####> " + message + "</b></color>");
	}
	//------
	//------
	//developing
	public static bool DevMode { get; set; }
    public GameObject[] allPages;

	//------
	//input detection and keyboard navigation
    void FixedUpdate()
    {
        // HasMouse and HasTouch latch to true on the first mouse button press or touch and are not
        // reset here.
        if (!HasMouse)
        {
            if (UnityEngine.Input.GetMouseButton(0) || UnityEngine.Input.GetMouseButton(1) || UnityEngine.Input.GetMouseButton(2) ||
                UnityEngine.Input.GetMouseButton(3) || UnityEngine.Input.GetMouseButton(4))
            {
                HasMouse = true;
            }
        }
        if (!HasTouch && UnityEngine.Input.touchCount > 0)
        {
            HasTouch = true;
        }
    }
    void Update()
    {
        //----
        if (UnityEngine.Input.GetKeyUp(KeyCode.RightArrow))
        {
            viewTables.MoveNextPage();
            viewMenu.MoveNextPage();
        }
        if (UnityEngine.Input.GetKeyUp(KeyCode.LeftArrow))
        {
            viewTables.MovePrevPage();
            viewMenu.MovePrevPage();
        }
        if (UnityEngine.Input.GetKeyUp(KeyCode.UpArrow))
        {
            viewMenu.LockMenu();
        }
        if (UnityEngine.Input.GetKeyUp(KeyCode.DownArrow))
        {
            viewMenu.UnLockMenu();
        }
    }
	//------
	//shortcut flags and funtions
    public static bool KeyBoardVisible
	{
		get
		{
			// False while ObjGrKeyBoard is unassigned; otherwise follows whether that object is
			// active.
			if ((ObjGrKeyBoard != null) && (ObjGrKeyBoard.activeSelf))
			{
				return true;
			}
			return false;
		}
	}
	public static bool SearchVisible
	{
		get
		{
			// The search panel counts as visible when its local y is below half the root widget
			// height, e.g. below 768 when whl is 1536 high; needs whl set.
			if ((ObjGrSearch != null))
			{
				if (ObjGrSearch.transform.localPosition.y < whl.height * .5f)
				{
					return true;
				}
			}
			return false;
		}
	}
	//------
	public static string StrPrintUIState
	{
		get
		{
			string recoreds="state: ";
			for (int i=0;i<UIStatesList.Count;i++)
			{
				// Builds e.g. "state: \Inited\ViewT\ViewM", then wraps it in magenta bold tags.
				recoreds += "\\" + UIStatesList[i].ToString();
			}
			return  "<color=magenta><b>" + recoreds + "</b></color>\n";
		}
	}

	//------
	//shutdow KickedOut, when staff timeout

	public static bool WasKickedOut = false;

	public void KickedOutHiding()
	{
		// Clears the table order's TimeToBackToTableView and unfreezes it before hiding.
		go_TableOrder.TimeToBackToTableView = 0.0f;
		go_TableOrder.Freze(false);
		// Only objects that were active are hidden and recorded, so KickedOutRestore reactivates
		// exactly those.
		kickedOutHiddenObjs.Clear();
		for (int i = 0; i < kickedOutObjsToHide.Length; i++)
		{
			if (kickedOutObjsToHide[i].activeSelf)
			{
				kickedOutObjsToHide[i].SetActive(false);
				kickedOutHiddenObjs.Add(kickedOutObjsToHide[i]);
			}
		}
		// An open guide answer is destroyed rather than kept for restore.
		if (go_Guides.answearObj != null)
		{
			Destroy(go_Guides.answearObj);
			go_Guides.Hide();
		}
		if (Staff.CurrentStaff != null)
		{
			Staff.CurrentStaff.Logout();
		}
	}
	public GameObject[] kickedOutObjsToHide;
	public List<GameObject> kickedOutHiddenObjs = new List<GameObject>();
	public void KickedOutRestore(bool goToBar)
	{
		// With goToBar the hidden objects stay hidden, the record is dropped and the bar refresh
		// is forced; otherwise they are reactivated and BackUntilTable with UIGoBack unwinds the
		// history to the table view through DoGoBackCallBack.
		if (goToBar)
		{
			kickedOutHiddenObjs.Clear();
			WasKickedOut = false;
			go_TableOrder.TimeToBackToTableView = 0.0f;
			go_Bar.timeToForceReFresh = 1.0f;
			return;
		}
		for (int i = 0; i < kickedOutHiddenObjs.Count; i++)
		{
			kickedOutHiddenObjs[i].SetActive(true);
		}
		kickedOutHiddenObjs.Clear();
		WasKickedOut = false;
		
		BackUntilTable = true;
		UIGoBack();
		//goto table
	}
	

    #region =========PromptManager=========

    /// <summary>
    /// Makes DoGoBackCallBack keep going back until ViewT; set by KickedOutRestore.
    /// </summary>
    public static bool BackUntilTable = false;
    public static bool OpenMenuAndTableOrderAfter = false;
    /// <summary>
    /// When set, leaving ViewOrder also hides the menu groups view.
    /// </summary>
    public static bool ShowMenuGroupsWithMenu = false;


    public static Adapter_Prompt CurPrompt;
    public GO_Prompt GO_Prompt;
    public static AToast CurToast;
    public static string CurLoading;
    /// <summary>
    /// Raised by Prompt, Toast, Loading and LoadingDone.
    /// </summary>
    public static bool NewPrompt = false, NewToast = false, NewLoading = false, StopLoading = false;
    /// <summary>
    /// Null values make KeyBoardVisible and SearchVisible report false.
    /// </summary>
    public static GameObject ObjGrKeyBoard, ObjGrSearch;

    #endregion //==========PromptManager========

    #region =========Buttons========
    public GameObject buttShowShopLogin;
    /// <summary>
    /// Visibility is driven in LateUpdate from UIState and the menu lock.
    /// </summary>
    public GameObject buttGoBack;
    #endregion //====Buttons======

    // Input Manager
    public static bool
        HasMouse = false,
        HasTouch = false;

}
