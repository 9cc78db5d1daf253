/*
 * Drives a view through the ViewState lifecycle and forwards each step to abstract hooks that
 * subclasses implement. Init runs OnInit once, while UnInitialized. Show and Hide start a
 * transition and set MGUI.InTransition. DoneTransition must then be called to finish it: it binds
 * data after showing and calls MGUI.UIGoBackCallBack after hiding.
 */
using System.Collections.Generic;
using UnityEngine;

public enum ViewState {
	UnInitialized,
	Initialized,
	Showing,
	Shown,
	Hiding,
	Hidden
}

public abstract class MCView : MonoBehaviour {	
	public ViewState vState;
	public abstract void Hide();
}

public abstract class MCView<T> : MCView {
	public GameObject loadingIndicator;
	public Transform EntityParent;
	public GameObject EntityPrefab;
	

	// -------------INIT INSTANCE------------
	public List<GameObject>   OtherObjs   = new List<GameObject>();
	public List<MCEntity<T>>  Entities    = new List<MCEntity<T>>();
	

	// -------------OVERRIDE PART------------
	protected abstract void OnInit();
	protected abstract void OnShow();	
	protected abstract void OnHide();
	protected abstract void OnDoneTransition();
	protected abstract void OnBindData();
	protected abstract void OnReArrange();
	protected abstract void OnShowData();
	
	
	// -------------INTERFACE------------
	/// <summary>
	/// REQUIRED
	/// </summary>
	public void Init() {
		if(vState == ViewState.UnInitialized) {			
			if(EntityPrefab) {
				EntityPrefab.SetActive(false);
			}
			OnInit();
			vState = ViewState.Initialized;		
		}
	}
	
	public void Show() {
		if(vState != ViewState.Shown) {
			MGUI.InTransition = true;
			if(vState == ViewState.UnInitialized)
				Init();
			vState = ViewState.Showing;

			loadingIndicator.SetActive(true);
			OnShow();
		}
	}	
	
	public override void Hide() {
		// A view that was only initialised and never shown is left alone.
		if(vState != ViewState.Hidden && vState != ViewState.Initialized) {
			vState = ViewState.Hiding;
			loadingIndicator.SetActive(false);
			OnHide();
		}
	}

	/// <summary>
	/// REQUIRED
	/// </summary>
	public void DoneTransition() {//Call when done transition
		// InTransition is cleared and OnDoneTransition runs in every case, even when the state was
		// neither Showing nor Hiding.
		if(vState == ViewState.Showing) {
			vState = ViewState.Shown;
			BindData();
		} else if (vState == ViewState.Hiding) {
			vState = ViewState.Hidden;
			MGUI.UIGoBackCallBack();
		}
		MGUI.InTransition = false;
		OnDoneTransition();
	}
	
	public void BindData() {
		OnBindData();
	}
	
	public void ReArrange() {
		OnReArrange();
	}

	public void ShowData(){
		if(EntityPrefab) {
			EntityPrefab.SetActive(false);
		}
		OnShowData();
	}
	
}
