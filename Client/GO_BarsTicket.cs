/*
 * A bar ticket that groups item cells. It uses the same two-second countdown as its items, except
 * that its mark returns to full when idle. A click is filtered by input mode like an item click.
 * The ticket records its position in the bar's ticket list, then highlights itself and hands the
 * click to its layout.
 */
using UnityEngine;

public class GO_BarsTicket : GraphicalObject {
	
	public GO_Bar go_Bar;
	public Adapter_BarsTicket adapter;
	public Layout_BarsTicket layoutT;
	public float timeToSend;

	protected override void OnInit(){
		adapter.GO = adapter.go = this;
		this.Layout = layoutT;
		layoutT.GO = layoutT.go = this;
	}

	protected override void OnDestruct(){
		for(int i = 0; i < layoutT.go_Items.Count; i++){
			Destroy(layoutT.go_Items[i]);
		}
		Destroy(gameObject);
	}


	void Update(){
		if(timeToSend == 0){
			// Unlike an item, an idle ticket keeps its mark full.
			if(layoutT.iconMark.fillAmount < 1 ){
				layoutT.iconMark.fillAmount = 1;
			}
		}else{
			layoutT.iconMark.fillAmount = 1 - ((timeToSend - RealTime.time) / 2);
			if(RealTime.time > timeToSend){
				adapter.GO = adapter.go=this;
				adapter.RegisterUpdate();
			}
		}
	}

	public void OnBeClicked(){
		if(SettingExe_BarInput.mode == BarInputMode.RelativeMouse){
			go_Bar.settingExeBarInput.CheckInput();// only call once per mousedown
			return;
		}
		if(SettingExe_BarInput.mode == BarInputMode.Mouse){
			return;
		}
		// below happen 1 at a time
    	if(Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2)){
			return;
		}
		if(adapter.bState != BarState.Served){
			for(var i = 0; i < go_Bar.layoutTG.go_Tickets.Count; i++){
				// Tickets are matched by adapter key, so hiliIndex ends on the last matching
				// ticket. Served tickets do not move the index.
				if(((Adapter_BarsTicket)go_Bar.layoutTG.go_Tickets[i].Adapter).key== this.adapter.key){
					go_Bar.hiliIndex = i;
				}
			}
		}
		layoutT.HighLight(true);
		layoutT.TicketMouseUp(true);
	}
}
