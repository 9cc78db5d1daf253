/*
 * Drives a test session against Shop. After one fixed-update wait, Start initializes Shop if it
 * isn't already, routing framework log lines into LastSharkStr. Each frame, Update flushes that
 * buffer to the console and reacts to changes in Shop.DisplayState. When the state turns
 * LoginRequired, it logs in with the inspector's user and pass, and the login callback appends its
 * result to the same buffer.
 */
using UnityEngine;
using System.Collections;
using Coffee.Business;

public class HostForTesting : MonoBehaviour {

	public string user;
	public string pass;

	private int retry;


	/// <summary>
	/// Static and starting at Busy, so an initial Busy state logs nothing until the state first
	/// changes.
	/// </summary>
	public static ShopDisplayStates LastState = ShopDisplayStates.Busy;

	public string LastSharkStr;

	
	IEnumerator Start(){
		yield return new WaitForFixedUpdate();

		if (!Shop.Initialised)
		{
			Shark.Common.Log.OnLogged += new Shark.Common.OnLoggedHandler(FrameWorkOnLog);
			Shark.Common.GlobalSettings.ModuleDirectory = Operator.WorkPath;
			Shark.Common.GlobalSettings.DataDirectory = Operator.WorkPath;	
			print("Initializing");	
			Shop.InitialiseASync(ShopInitCBk);
		}
	}

	
	void ShopInitCBk(bool result){
		string message = result  ? "Khởi động xong" : "Khởi động thất bại";
		LastSharkStr +=  "\n>> " +  message;
		
		// Success, or a failure once retry has reached 2, unlocks the shop; an earlier failure
		// only increments retry.
		if (!result && retry < 2) {
			retry++;
				}else {
			Shop.Unlock();
				}
		

	}

	void FrameWorkOnLog (System.Type creator, Shark.Common.LogTypes type, string message) {
		LastSharkStr += "\n"+ message + "\n[" + type + "](" + creator + ")";
	}
	void FrameWorkOnLog (string topic, string trace, Shark.Common.LogTypes type, string message) {
		LastSharkStr += "\n"+ message + "\n[" + type + "](" + topic + ")";
	}


	void Update () {
		if (!string.IsNullOrEmpty(LastSharkStr)) {
			Debug.Log(LastSharkStr);
			LastSharkStr = string.Empty;
		} 

		ShopDisplayStates cState = Shop.DisplayState;
		if (cState != LastState)
		{
			Debug.Log(">> ShopDisplayStates: "  + cState);

			if (cState == ShopDisplayStates.Authenticated)
			{
				Debug.Log(">> SHOP IS LOGGED IN");
			}
			

			if (cState == ShopDisplayStates.LoginRequired)
			{
				Debug.Log(">> NEED LOGIN");
				// The literal placeholder "username" blocks the automatic login.
				if (user != "username")
				{
					Login();
				}
			}

			if (cState == ShopDisplayStates.Busy)
			{
				if (!string.IsNullOrEmpty(Shop.WaitingMessage))
				{
					Debug.Log(">> " + Shop.WaitingMessage);
				}else {
					Debug.Log(">> waiting");
				}
			}
			if (cState == ShopDisplayStates.Information)
			{
				Debug.Log(">> " + Shop.ToastMessge);
			}

			LastState = cState;
		}

		
	}

	void CBkLoginResult(bool result){
		string message = result ? "Thành công" : "Thất bại";
		LastSharkStr += "\n>> ShopLogin: " + message;
	}

	public void Login(){
		Debug.Log(	">> Shop Loginng In");
		// Newline characters are stripped from both credentials before they are sent.
		Shop.ServerLoginASync(user.Replace("\n",string.Empty), pass.Replace("\n",string.Empty), CBkLoginResult);

	}
}
