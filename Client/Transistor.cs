/*
 * Plays a show or hide tween on GrTransObj. Each start schedules the owner's DoneWaitTransition
 * after SettingExe_AnimSpeed.TransDuration. DoneTransition turns the top companion object back on
 * only if the owner is still showing. InitTrans must run first, because it caches the tween used
 * by the start methods.
 */
using UnityEngine;

public abstract class Transistor{
	internal GraphicalObject GO;
	internal UIRect RectTrans;
	public GameObject GrTransObj;
	public GameObject GrOtherObjTop;
	public GameObject GrOtherObjBot;
	public UIPlayTween TwPlay;

	public Vector3 Pos;
	public Vector3 Size;

	protected virtual void OnInitTrans(){}
	public void InitTrans(){
		RectTrans = GrTransObj.GetComponent<UIRect>();
		TwPlay = GrTransObj.GetComponent<UIPlayTween>();
		// The transition object and the top companion start hidden; the bottom companion is left
		// as it is.
		GrTransObj.SetActive(false);
		if(GrOtherObjTop != null){
			GrOtherObjTop.SetActive(false);
		}
		OnInitTrans();
	}

	protected virtual void OnFindTargetTransform(){}
	public void FindTargetTransform(){
		OnFindTargetTransform();
	}

	protected virtual void OnStartShowing(){}
	public void StartShowing(){
		OnStartShowing();
		TwPlay.Play(true);
		// While a call is already scheduled, overlapping show and hide requests share it instead
		// of adding a second one.
		if(!GO.IsInvoking("DoneWaitTransition")){
			GO.Invoke("DoneWaitTransition", SettingExe_AnimSpeed.TransDuration );
		}
	}

	protected virtual void OnStartHiding(){}
	public void StartHiding(){
		OnStartHiding();
		if(GrOtherObjTop != null){
			GrOtherObjTop.SetActive(false);
		}
		if(GrOtherObjBot != null){
			GrOtherObjBot.SetActive(false);
		}
		TwPlay.Play(false);
		if(!GO.IsInvoking("DoneWaitTransition")){
			GO.Invoke("DoneWaitTransition", SettingExe_AnimSpeed.TransDuration );
		}
	}
	
	protected virtual void OnDoneTransition(){}
	public void DoneTransition(){
		if(GrOtherObjTop != null && GO.vState == ViewState.Showing){
			GrOtherObjTop.SetActive(true);
		}
		OnDoneTransition();
	}
}
