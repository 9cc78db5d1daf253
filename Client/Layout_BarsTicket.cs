/*
 * Draws a bar ticket and turns its clicks into pending state changes. Layout runs in this order:
 * visuals, online mark, one child cell per counted item, then renaming the object by state. Clicks
 * set the adapter's waitBState and arm timeToSend two seconds ahead. While waitBState is not None,
 * every visual uses it in place of the actual bState.
 */
using UnityEngine;
using S = Coffee.Business;
using System;

[Serializable]
public class Layout_BarsTicket: Layout_Ticket
{
	internal GO_BarsTicket go;
	
	//visual
	public Vector2 pos;
	/// <summary>
	/// Adds 1 to the colour index and switches the background sprite to its shadow version.
	/// </summary>
	public bool highLighted;
	public Sprite sprProcess;
	public Sprite sprServe;
	public Sprite sprHide;
	public UI2DSprite icon;
	public UI2DSprite iconMark;
	public UIPlayTween twPlayIcon;
	public UILabel lbName;
	public UILabel lbDetail;
	public Color[] lbColors;
	public Color[] bgColors;

	public GameObject markOnlineOrder;
	
	protected override void OnOnDoLayout ()
	{
		this.UpdateVisual();

		markOnlineOrder.SetActive(go.adapter.isOnlineOrder);
		
		this.CreateCellObjects();
		this.ReArrange();
	}
	/// <summary>
	/// Only items with quan of at least 1 get a cell, so items merged by CombineItems appear once.
	/// </summary>
	protected override void OnCreateCellObjects()
	{
		for(int i = 0; i < go.adapter.adapter_Items.Count; i++)
		{
			if(go.adapter.adapter_Items[i].quan < 1)
			{
				continue;
			}

			GO_BarsItem itemGO = NGUITools.AddChild(go.gameObject, itemPrefab).GetComponent<GO_BarsItem>();
			itemGO.gameObject.SetActive(true);
			itemGO.goTicket = go;
			itemGO.Init();
			itemGO.Adapter = itemGO.adapter = go.adapter.adapter_Items[i];
			this.go_Items.Add(itemGO);
			}
	}
	/// <summary>
	/// Prefixes the object name with a one-character state code, for example "P - " for Processed.
	/// </summary>
	protected override void OnReArrange()
	{
		switch(go.adapter.bState)
		{
		case BarState.Cancelled:
			go.gameObject.name = "x - " + go.adapter.Name;
			break;
		case BarState.Finished:
			go.gameObject.name = "F - " + go.adapter.Name;
			break;
		case BarState.Hidden:
			go.gameObject.name = "H - " + go.adapter.Name;
			break;
		case BarState.New:
			go.gameObject.name = "* - " + go.adapter.Name;
			break;
		case BarState.None:
			go.gameObject.name = "0 - " + go.adapter.Name;
			break;
		case BarState.Processed:
			go.gameObject.name = "P - " + go.adapter.Name;
			break;
		case BarState.Served:
			go.gameObject.name = "S - " + go.adapter.Name;
			break;
		case BarState.UnKnown:
			go.gameObject.name = "? - " + go.adapter.Name;
			break;
		}
	}
	public void UpdateVisual()
	{
		BarState state = go.adapter.waitBState == BarState.None ? go.adapter.bState : go.adapter.waitBState;
		
		// Label colour index is highlight (0 or 1) plus state (0, 2 for Served, 4 for Cancelled or
		// Hidden) plus 6 for online tickets, but only when the state part is 0. For example, a
		// highlighted online New ticket uses 1+0+6 = 7. So lbColors needs 8 entries.
		int highLightAmp = highLighted ? 1 : 0;
		int serveAmp = state == BarState.Served ? 2 : 0;
		serveAmp = state == BarState.Cancelled || state == BarState.Hidden ? 4 : serveAmp;
		int onlineAmp = serveAmp == 0 && go.adapter.isOnlineOrder ? 6 : 0;
		lbName.color = lbColors[highLightAmp + serveAmp + onlineAmp];
		lbDetail.color = MC.ColLighter(lbColors[highLightAmp + serveAmp + onlineAmp]);
		for(int i = 0; i < bgs.Count; i++)
		{
			// Backgrounds leave out the online part, so bgColors is indexed from 0 to 5.
			bgs[i].color = bgColors[highLightAmp + serveAmp];
			bgs[i].spriteName = highLighted ? "PAD_Bill_Shadow" : "PAD_Bill";
		}
		
		// Online tickets leave out the staff name and show only the time.
		if(go.adapter.isOnlineOrder)
		{
			lbDetail.text = "(" + go.adapter.timeText +")";
		}
		else
		{
			lbDetail.text = ""+ go.adapter.staffName + " (" + go.adapter.timeText +")";
		}
		lbDetail.text += "\n"+ go.adapter.note;
		
		string prefix = "";
		if(state == BarState.Cancelled || state == BarState.Hidden)
		{
			prefix = "[s]";
		}
		else if(state == BarState.Processed)
		{
			prefix = "[process]";
		}
		else if(state == BarState.Served)
		{
			prefix = "[done]";
		}
		else if(state == BarState.UnKnown)
		{
			prefix = "???";
		}
		
		// For example, a Processed ticket with number 5 named "a1" gets "[process][cc]# 5
		// [ff](A1)".
		lbName.text = prefix +"[cc]# " + go.adapter.number + " [ff](" + go.adapter.Name.ToUpperInvariant() + ")";
		
		// Cancelled and New hide the icon, while Processed and Served set its sprite and mark
		// colour. Other states leave the icon as it was.
		switch(state)
		{
		case BarState.Cancelled:
			icon.gameObject.SetActive(false);
			break;
		case BarState.New:
			icon.gameObject.SetActive(false);
			break;
		case BarState.Processed:
			icon.sprite2D = sprProcess;
			iconMark.color = MC.mJalmezaOrange();
			icon.gameObject.SetActive(true);
			break;
		case BarState.Served:
			icon.sprite2D = sprServe;
			iconMark.color = MC.Green;
			icon.gameObject.SetActive(true);
			break;
		}
		
		for(int i = 0; i < go_Items.Count; i++)
		{
			((Layout_BarsItem)go_Items[i].Layout).UpdateVisual();
		}
	}
	/// <summary>
	/// Does nothing unless the input mode is Mouse.
	/// </summary>
	public void HighLight(bool doSelect)
	{
		if(SettingExe_BarInput.mode != BarInputMode.Mouse)
		{
			return;
		}
		
		this.highLighted = doSelect;
		
		for(int i = 0; i < go_Items.Count; i++)
		{
			((Layout_BarsItem)go_Items[i].Layout).HighLight(highLighted);
		}
		
		this.UpdateVisual();
	}
	/// <summary>
	/// Ignores a click flagged by GO_Bar and clears the flag. A ticket whose actual state is Served
	/// only replays its icon, and its timer is cleared. Otherwise a left click advances the pending
	/// state, New to Processed to Served and Cancelled to Hidden, and a right click steps it back.
	/// </summary>
	public void TicketMouseUp(bool isLeftMouse)
	{
		if(GO_Bar.IgnoreThisClick)
		{
			GO_Bar.IgnoreThisClick = false;
			return;
		}

		if(go.adapter.bState == BarState.Served)
		{
			iconMark.fillAmount = 1f;
			PlayTweenIcon(true);
			go.timeToSend = 0f;
			return;
		}
		// Arms the send two seconds from now; the branches below zero it again when nothing is
		// left to change.
		go.timeToSend = RealTime.time + 2f;

		BarState bState = go.adapter.waitBState == BarState.None ? go.adapter.bState : go.adapter.waitBState;
		
		if(isLeftMouse)
		{
			switch(bState)
			{
			case BarState.New:
				go.adapter.waitBState = BarState.Processed;
				icon.sprite2D = sprProcess;
				iconMark.color = MC.mJalmezaOrange();
				break;
			case BarState.Processed:
				go.adapter.waitBState = BarState.Served;
				icon.sprite2D = sprServe;
				iconMark.color = MC.Green;
				break;

			case BarState.Cancelled:
				go.adapter.waitBState = BarState.Hidden;
				icon.sprite2D = sprHide;
				iconMark.color = MC.ColLighter(Color.red);
				break;
				
			// Reached only when Served is pending over some other actual state. Outside Mouse
			// mode, the pending change is dropped and the ticket is un-highlighted.
			case BarState.Served:
				if(SettingExe_BarInput.mode != BarInputMode.Mouse)
				{	
					go.adapter.waitBState = go.adapter.bState;
					go.timeToSend = 0f;
					this.HighLight(false);
				}
				break;
			
			case BarState.Hidden:
				if(SettingExe_BarInput.mode != BarInputMode.Mouse)
				{	
					go.adapter.waitBState = go.adapter.bState;
					go.timeToSend = 0f;
					this.HighLight(false);
				}
				break;
			}
			PlayTweenIcon(true);
		}
		else
		{
			switch(bState)
			{
			case BarState.Served:
				go.adapter.waitBState = BarState.Processed;
				icon.sprite2D = sprProcess;
				iconMark.color = MC.mJalmezaOrange();
				PlayTweenIcon(true);
				break;
				
			case BarState.Processed:
				// Nothing to undo when Processed is also the actual state. Otherwise the pending
				// state goes back to New and the icon tween plays backwards.
				if(go.adapter.bState == BarState.Processed)
				{
					iconMark.fillAmount = 1f;
					PlayTweenIcon(true);
					go.timeToSend = 0f;
				}
				else
				{
					go.adapter.waitBState = BarState.New;
					PlayTweenIcon(false);
					go.timeToSend = 0f;
				}
				break;
				
			case BarState.Hidden:
				go.adapter.waitBState = BarState.Cancelled;
				PlayTweenIcon(false);
				go.timeToSend = 0f;
				break;
			}
		}
		
		// A pending state equal to the actual one means no change: the mark is filled and the
		// timer cleared. In Mouse mode, a pending Served calls HighLightTicket(1) on the bar.
		if(go.adapter.bState == go.adapter.waitBState)
		{
			iconMark.fillAmount = 1f;
			PlayTweenIcon(true);
			go.timeToSend = 0f;
		}		
		else if(SettingExe_BarInput.mode == BarInputMode.Mouse
			&& go.adapter.waitBState == BarState.Served)
		{
			go.go_Bar.HighLightTicket(1);
		}
		
		UpdateVisual();
	}
	
	void PlayTweenIcon(bool play)
	{
		twPlayIcon.Play(play);
	}
}
