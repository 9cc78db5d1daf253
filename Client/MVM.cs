/*
 * Holds app-wide statics and the checks run before order actions. MA keeps store version numbers
 * and first-run information, with the session count persisted in PlayerPrefs; MCheck's members
 * test the current staff's permissions and the state of MGUI.CurOrder, and each refusal either
 * returns false silently or opens an MGUI prompt saying why.
 */
using Coffee.Business;
using Coffee.Data;

public class MA
{
    //---
	public static string OnlineInfoFile;
	public static int NewestGoogleVersion;
	public static int NewestAmzVersion;
    public static int NewestAppleVersion;
    public static bool IsOldVersion;
    public static bool FirstRunSession;
    public static bool FirstRunEver
    {
        get
        {
            // True until more than one session has been stored; PlayerPrefs.GetInt returns 0 for a
            // missing key, so a fresh install counts as a first run.
            if (SessionsAbs > 1)
            {
                return false;
            }
            return true;
        }
    }
    public static int SessionsAbs
    {
        get
        {
            return UnityEngine.PlayerPrefs.GetInt("SessionsAbs");
        }
        set
        {
            UnityEngine.PlayerPrefs.SetInt("SessionsAbs", value);
        }
    }

    //---
	public static void Initialization()
	{
		// Resets the store version numbers to 0 and marks this as the first session.
		OnlineInfoFile = "MommyLongLegs";
        NewestGoogleVersion = NewestAmzVersion = NewestAppleVersion = 0;
        FirstRunSession = true;
	}
	public static void ReSet()
	{
	}

	//---

	public static string LabelVersionPrompt
	{
		get
		{
			return "New version of this app is available, please update for new features!";
		}
	}

    //---
	public static State State;
}

public class MCheck
{//permission and merger
    #region =========Permission========
    public static bool Permission(StaffPermissions gPerm)
    {
        // With no staff logged in it returns false without a prompt; any other refusal shows a
        // prompt naming the staff member and the missing permission.
        if (Staff.CurrentStaff == null)
        {
            return false;
        }
        if (!Staff.CurrentStaff.IsAny(gPerm))
        {
            string gPerm_str = gPerm.ToString();
            bool twoPerm = false;
            // A permission text with commas is localized part by part and rejoined with ", ", the
            // last part followed by a space; otherwise the whole text is one localization key.
            if (gPerm_str.Contains(","))
            {
                string[] arr = gPerm_str.Split(',');
                gPerm_str = string.Empty;
                for (int i = 0; i < arr.Length; i++)
                {
                    gPerm_str += Localization.Get(arr[i]) + (i < arr.Length - 1 ? ", " : " ");
                }
                twoPerm = true;
            }
            MGUI.Prompt(
                Localization.Get("CantDo"),
                Localization.Get("str-Staff") + " " + Staff.CurrentStaff.Name + Localization.Get("CantPerm") + "\n" +
                (twoPerm ? gPerm_str : Localization.Get(gPerm_str)));

            return false;
        }
        return true;
    }
    public static bool CanCheckOut
    {
        get
        {
            // Permission is checked before bartender mode, so a staff member without CheckOut sees
            // only the permission prompt.
            if (!Permission(StaffPermissions.CheckOut))
            {
                return false;
            }
            // In bartender mode checkout is refused, with a prompt, while MT.OrderDoneProcessing
            // returns false for the current order.
            if (Configuration.Data.UseBartenderMode && !MT.OrderDoneProcessing(MGUI.CurOrder))
            {
                MGUI.Prompt(Localization.Get("CantDo"), Localization.Get("CantCheckOutUnServed"));
                return false;
            }
            return true;
        }
    }
    public static bool CanDelete
    {
        get
        {
            // No current order refuses without a prompt; online orders are then checked against
            // ManageOnlineOrders, CheckOut and WaiterOperations combined, other orders against
            // ManageOrders and WaiterOperations.
            if (MGUI.CurOrder == null)
            {
                return false;
            }
            if ((MGUI.CurOrder.IsOnline) && (!Permission(StaffPermissions.ManageOnlineOrders | StaffPermissions.CheckOut | StaffPermissions.WaiterOperations)))
            {
                return false;
            }
            if ((!MGUI.CurOrder.IsOnline) && (!Permission(StaffPermissions.ManageOrders | StaffPermissions.WaiterOperations)))
            {
                return false;
            }
            return true;
        }
    }
    public static bool CanEditOrder
    {
        get
        {
            if (!Permission(StaffPermissions.WaiterOperations))
            {
                return false;
            }
            // A null order is refused here with the delivered message, while CanEditItem lets a
            // null order through.
            if (MGUI.CurOrder == null ||
                MGUI.CurOrder.IsDelivering)
            {
                MGUI.Prompt(Localization.Get("CantDo"), Localization.Get("CantEditDelivered"));
                return false;
            }
            return true;
        }
    }
    public static bool CanEditItem
    {
        get
        {
            if (!Permission(StaffPermissions.WaiterOperations))
            {
                return false;
            }
            if (MGUI.CurOrder != null && 
                MGUI.CurOrder.IsDelivering)
            {
                MGUI.Prompt(Localization.Get("CantDo"), Localization.Get("CantEditDelivered"));
                return false;
            }
            return true;
        }
    }
    #endregion //====Permission========

}
