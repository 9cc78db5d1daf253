/*
 * One ordered item inside a bar ticket. Depending on the input mode, a click stages the item's
 * next state in waitBState and starts a two-second countdown. Update draws the countdown on
 * iconMark. When the countdown runs out, RegisterUpdate hands the adapter to the bar's adapter and
 * redraws the item. The adapter is built from an OrderedItem, and FinalizeItem derives the display
 * name and the current bState. The layout sizes, labels and colors the cell from the pending or
 * current state.
 */
using UnityEngine;
using System;

public class GO_BarsItem : GraphicalObject {
	public GO_BarsTicket goTicket;
	public Adapter_BarsItem adapter;
	public Layout_BarsItem layoutC;

	public float timeToSend;

	protected override void OnInit(){
		adapter.GO = adapter.go = this;
		this.Layout = layoutC;
		layoutC.GO = layoutC.go = this;

	}

	protected override void OnDestruct(){
		Destroy(gameObject);
	}

	public void OnBeClicked(){
		// In RelativeMouse mode the bar checks input instead and the click goes no further; in
		// Mouse mode this handler does nothing.
		if(SettingExe_BarInput.mode == BarInputMode.RelativeMouse){
			goTicket.go_Bar.settingExeBarInput.CheckInput();// only call once per mousedown
			return;
		}
		if(SettingExe_BarInput.mode == BarInputMode.Mouse){
			return;
		}
		// below happen 1 at a time
		if(Input.GetMouseButtonUp(1) ||
		   Input.GetMouseButtonUp(2)){
			return;
		}else if(SettingExe_BarInput.mode == BarInputMode.EachItem){
			layoutC.ItemMouseUp(true);
		}else{
			goTicket.OnBeClicked();
		}

	}

	void Update(){
		// A timeToSend of 0 means no pending change, and the mark is kept empty.
		if(timeToSend == 0){
			if(layoutC.iconMark.fillAmount > 0){
				layoutC.iconMark.fillAmount = 0;
			}
		}else{
			// Fill rises from 0 to 1 over the two seconds: with 1 second left it is 1 - 1/2 = 0.5.
			layoutC.iconMark.fillAmount = 1 - ((timeToSend - RealTime.time) / 2);
			if(RealTime.time > timeToSend){
				adapter.GO = adapter.go=this;
				// RegisterUpdate sets timeToSend back to 0, so it runs once for each countdown.
				adapter.RegisterUpdate();
			}
		}
	}
}

[System.Serializable]
public class Adapter_BarsItem : Adapter{
	public bool IsInTrashTable;
	public ulong MIID, OIID, TID;
	public int same, quan;
	internal GO_BarsItem go;
	public Coffee.Business.OrderedItem orderedItem;
	public string note;
	/// <summary>
	/// None means no state change is waiting to be sent.
	/// </summary>
	public BarState waitBState = BarState.None;
	public BarState bState;
	public DateTime lastUpDateTime;

	public Adapter_BarsItem(Coffee.Business.OrderedItem gOrderedItem){
		orderedItem = gOrderedItem;
		// An item with no order gets table id 0, which FinalizeItem treats as cancelled.
		TID = orderedItem.Order != null ?orderedItem.Order.TableID : 0;
		MIID = orderedItem.MenuItemID;
		OIID = orderedItem.ID;
		lastUpDateTime = orderedItem.LastUpdate;
	}

	public void FinalizeItem(){
		
		// Name, trash-table flag and note change only when the ordered item has a name.
		if(!String.IsNullOrEmpty(orderedItem.Name)){
			Name = orderedItem.Name;
			IsInTrashTable = (orderedItem.Order == null || orderedItem.Order.TableID == 0);
			if(IsInTrashTable){
				Name = MT.LbFormat("s", Name);
			}
			note = orderedItem.NoteText;
		}



		// Checks run in order of precedence: no table or the cancelled flag, then confirmed by
		// MSR, then served, then processing; anything else counts as New.
		Coffee.Data.OrderedItemStates state = Coffee.Business.OrderedItem.TryGetState(orderedItem.ID);
		if(TID == 0 || (state & Coffee.Data.OrderedItemStates.IsCancelled) > 0 ){
			bState = BarState.Cancelled;
		}else if((state & Coffee.Data.OrderedItemStates.IsConfirmedByMSR) > 0){
			bState = BarState.Finished;
		}else if(orderedItem.IsServed){
			bState = BarState.Served;
		}else if(orderedItem.IsProccessing){
			bState = BarState.Processed;
		}else{
			bState = BarState.New;
		}

	}
	public void RegisterUpdate(){
		go.goTicket.go_Bar.adapter.RegisterUpdate(this);
		go.layoutC.HighLight(false);
		go.layoutC.UpdateVisual();
		// Zeroing timeToSend stops Update from firing again and resets the mark.
		go.timeToSend = 0f;
	}
}

[System.Serializable]
public class Layout_BarsItem :LayoutCell{
	internal GO_BarsItem go;
	public Vector2 pos;
	public UILabel lbName;
	public UILabel lbDetail;
	public UI2DSprite iconMark;
	public UIWidget bg;// for item only
	public Color[] lbColors;
	public Color[] lbDetailColors;
	public Color[] bgColors;
	public bool highLighted;

	public bool _PRINT;

	protected override void OnOnDoLayout(){
		UpdateVisual();
	}
	/// <summary>
	/// New, Finished, Hidden and None add no prefix to the name.
	/// </summary>
	void UpdateLabel(BarState gBarState){
		string st = string.Empty;
		if(gBarState == BarState.Cancelled){
			st = "[s]";
		}else if(gBarState == BarState.Processed){
			st = "[process][i]";
		}else if(gBarState == BarState.Served){
			st = "[done][sup]";
		}else if(gBarState == BarState.UnKnown){
			st = "???";
		}
		lbName.text = st + go.adapter.Name;
	}

	public void UpdateVisual(){
		if(_PRINT)Debug.Log("UpdateVisual");
		go.gameObject.SetActive(true);
		// 54 is the base background height; only the default branch below overrides it.
		bg.height = 54;
		if(go.adapter.bState == BarState.Served){
			// Each call on a served item moves pos.y by another 10.
			pos.y = pos.y + 10;
			lbDetail.gameObject.SetActive(false);
			// Passing false leaves the detail label, just hidden, out of the measured height.
			Size.y = NGUIMath.CalculateRelativeWidgetBounds(go.transform, false).size.y;
		}else if(go.adapter.bState == BarState.Cancelled){
			lbDetail.gameObject.SetActive(true);
			lbDetail.text = highLighted ? ("[c][ffffff]" + go.adapter.quan + "[-][/c][sub][5e5e5e]/" + (go.adapter.same) ) : ("[c][ff7c02]" + go.adapter.quan + "[-][/c][sub][dd]/" + (go.adapter.same) +"[ff]");
			Size.y = NGUIMath.CalculateRelativeWidgetBounds(go.transform, false).size.y;
		}else{
			lbDetail.gameObject.SetActive(true);
			string textDetail = string.Empty;
			if(go.adapter.IsInTrashTable){
				// Items on the trash table always show 0/0 instead of their quantities.
				textDetail = highLighted ? ("[c][ffffff]" + 0 + "[-][/c][sub][5e5e5e]/" + (0) +"\n" + go.adapter.note) : ("[c][ff7c02]" + 0 + "[-][/c][sub][dd]/" + (0) +"[ff]\n" + go.adapter.note);
			}else{
				textDetail = highLighted ? ("[c][ffffff]" + go.adapter.quan + "[-][/c][sub][5e5e5e]/" + (go.adapter.same) +"\n" + go.adapter.note) : ("[c][ff7c02]" + go.adapter.quan + "[-][/c][sub][dd]/" + (go.adapter.same) +"[ff]\n" + go.adapter.note);
			}
			lbDetail.text = textDetail;
			// The background is sized from the measured content: Size.y is bounds + 10, and
			// bg.height is that + 5.
			Size.y = NGUIMath.CalculateRelativeWidgetBounds(go.transform, true).size.y + 10;
			bg.height = (int)Size.y + 5;
		}


		switch(go.adapter.bState){
		case BarState.Cancelled:
			// The object name carries a one-character state tag ahead of the item name.
			go.name = "x"+" - "+ go.adapter.Name;
			break;
		case BarState.Finished:
			go.name = "F"+" - "+ go.adapter.Name;
			break;
		case BarState.Hidden:
			go.name = "H"+" - "+ go.adapter.Name;
			break;
		case BarState.New:
			go.name = "*"+" - "+ go.adapter.Name;
			break;
		case BarState.None:
			go.name = "0"+" - "+ go.adapter.Name;
			break;
		case BarState.Processed:
			go.name = "P"+" - "+ go.adapter.Name;
			break;
		case BarState.Served:
			go.name = "S"+" - "+ go.adapter.Name;
			break;
		case BarState.UnKnown:
			go.name = "?"+" - "+ go.adapter.Name;
			break;
		}
		int ind = highLighted ? 1 : 0;
		// A pending state takes precedence over the current one; if both are None, the ticket's
		// pending or current state is used.
		BarState lbState = (go.adapter.waitBState == BarState.None) ? go.adapter.bState : go.adapter.waitBState;
		if(lbState == BarState.None){
			lbState = go.goTicket.adapter.waitBState != BarState.None ? go.goTicket.adapter.waitBState : go.goTicket.adapter.bState;
		}
		UpdateLabel( lbState );
		int indD = (lbState == BarState.Served) ? 2 : 0;
		// Index = highlight (0/1) + served (0/2), so each color array needs at least four entries.
		lbName.color = lbColors[ind + indD];
		lbDetail.color = lbDetailColors[ind + indD];
		bg.color = bgColors[ind + indD];

	}

	public void HighLight(bool doSelect){
		highLighted = doSelect;
	}


	public void ItemMouseUp(bool isLeftMouse){
		
		// A flagged click is consumed once and ignored.
		if(GO_Bar.IgnoreThisClick)
		{GO_Bar.IgnoreThisClick = false;return;}


//if done: no more reaction
		if(go.adapter.bState == BarState.Served){
			iconMark.fillAmount = 1;
			go.timeToSend = 0;
			return;
		}
		// Each accepted click restarts the two-second countdown.
		go.timeToSend = RealTime.time + 2f;
		var waitOrSt = (go.adapter.waitBState != BarState.None) ? go.adapter.waitBState : go.adapter.bState;

		// Example: New with nothing pending goes to Processed, a second click goes to Served, and
		// a third click goes back to New. That equals bState, so the countdown is cancelled below.
		switch(waitOrSt){
		case BarState.New:
			go.adapter.waitBState = BarState.Processed;
			iconMark.color = MC.mJalmezaOrange(1);
			break;
		case BarState.Processed:
			go.adapter.waitBState = BarState.Served;
			iconMark.color = MC.Green;
			break;
		case BarState.Cancelled:
			go.adapter.waitBState = BarState.Hidden;
			iconMark.color = MC.ColLighter(Color.red);
			break;
		case BarState.Served:
			if(SettingExe_BarInput.mode == BarInputMode.Mouse){
				//do nothing
				break;
			}else{
				go.adapter.waitBState = go.adapter.bState;
				go.timeToSend = 0f;
				HighLight(false);
			}
			break;
		case BarState.Hidden:
			if(SettingExe_BarInput.mode == BarInputMode.Mouse){
				//do nothing
				break;
			}else{
				go.adapter.waitBState = go.adapter.bState;
				go.timeToSend = 0f;
				HighLight(false);
			}
			break;
		}
		// If the pending state is the same as the current one, nothing is sent: the mark is full
		// and there is no countdown.
		if(go.adapter.bState == go.adapter.waitBState){
			iconMark.fillAmount = 1;
			go.timeToSend = 0f;
		}else{
			if(SettingExe_BarInput.mode == BarInputMode.Mouse && go.adapter.waitBState == BarState.Served ){
				// In Mouse mode, staging Served highlights ticket index 1 on the bar.
				go.goTicket.go_Bar.HighLightTicket(1);
			}
			
		}
		UpdateVisual();
	}
}
