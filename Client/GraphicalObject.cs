using UnityEngine;

/// <summary>
/// Base of the panels (GO_*) and of their list cells. A panel ties together an Adapter (its data),
/// a Layout (where things go) and a Transistor (its show and hide tween); the subclass wires them
/// in OnInit.
/// <para>Show: Showing, OnShow, then the Transistor's tween, after which DoneWaitTransition runs by
/// name. DoneWaitTransition while Showing binds the data, lays out, calls OnTurnVisible and ends
/// the transition (the Transistor still sees Showing), then the state is Shown. While Hiding it
/// becomes Hidden, the panel is reset for its next use and MGUI goes on with going back. In both
/// cases OnDoneWaitTransition runs last, so it sees Shown or Hidden. A panel without a Transistor
/// finishes at once.</para>
/// </summary>
public abstract class GraphicalObject : MonoBehaviour {
	public ViewState vState;
	/// <summary>
	/// The content group, switched on and off by the subclasses.
	/// </summary>
	public GameObject ContentGr;
	/// <summary>
	/// The panel's widget or panel; its alpha hides the content until it is laid out.
	/// </summary>
	public UIRect Rect;

	internal Adapter Adapter;
	internal Layout Layout;
	internal Transistor Trans;

	// -------------OVERRIDE PART------------
	protected virtual void OnInit(){}
	protected virtual void OnShow(){}
	protected virtual void OnHide(){}
	protected virtual void OnReSet(){}
	protected virtual void OnDoneWaitTransition(){}
	protected virtual void OnTurnVisible(){}
	/// <summary>
	/// Unless overridden, the panel's GameObject is destroyed.
	/// </summary>
	protected virtual void OnDestruct(){ Destroy(gameObject); }

	// -------------INTERFACE------------
	/// <summary>
	/// Runs once per UnInitialized state: OnInit wires the parts, then the layout and the
	/// transition are initialised.
	/// </summary>
	public void Init(){
		if(vState != ViewState.UnInitialized) return;
		OnInit();
		if(Layout != null) Layout.InitLayout();
		if(Trans != null) Trans.InitTrans();
		vState = ViewState.Initialized;
	}

	/// <summary>
	/// Ignored while already showing or shown; a panel set back to Initialized shows again.
	/// </summary>
	public void Show(){
		if(vState == ViewState.Showing || vState == ViewState.Shown) return;
		Init();
		vState = ViewState.Showing;
		StartTransition();
		OnShow();
		if(Trans != null) Trans.StartShowing();
		else DoneWaitTransition();
	}

	/// <summary>
	/// Only a showing or shown panel hides.
	/// </summary>
	public void Hide(){
		if(vState != ViewState.Showing && vState != ViewState.Shown) return;
		vState = ViewState.Hiding;
		StartTransition();
		OnHide();
		if(Trans != null) Trans.StartHiding();
		else DoneWaitTransition();
	}

	/// <summary>
	/// Going back is blocked until the transition ends, at most for the transition time.
	/// </summary>
	void StartTransition(){
		MGUI.InTransition = true;
		MGUI.EndTransitionAt = RealTime.time + SettingExe_AnimSpeed.TransDuration;
	}

	/// <summary>
	/// Called by name when a transition has run its time (see Transistor), and directly by panels
	/// that move within their shown state.
	/// </summary>
	public void DoneWaitTransition(){
		bool showing = vState == ViewState.Showing;
		if(showing){
			if(Adapter != null) Adapter.BindData();
			LayOuting();
			OnTurnVisible();
		}
		if(Trans != null) Trans.DoneTransition();
		if(showing){
			vState = ViewState.Shown;
			MGUI.InTransition = false;
		}
		else if(vState == ViewState.Hiding){
			vState = ViewState.Hidden;
			ReSet();
			MGUI.UIGoBackCallBack();
		}
		OnDoneWaitTransition();
	}

	/// <summary>
	/// Lays the panel out from its bound data.
	/// </summary>
	public void LayOuting(){
		if(Layout != null) Layout.DoLayout();
	}

	/// <summary>
	/// Clears the adapter's data and the layout, then the subclass's own state.
	/// </summary>
	public void ReSet(){
		if(Adapter != null) Adapter.ReSet();
		if(Layout != null) Layout.ReSet();
		OnReSet();
	}

	public void Destruct(){
		OnDestruct();
	}
}
