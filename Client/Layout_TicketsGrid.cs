/*
 * Stacks tickets in a chain, starting from the top-left of the MGUI.whl area inset by margin. Each
 * ticket starts where the previous one ended, moved down by margin. Because a ticket can wrap into
 * new columns, the chain continues across columns.
 */
using UnityEngine;
using System.Collections.Generic;

public class Layout_TicketsGrid : Layout{
	public static int sMargin;
	public int margin, padTickets;
	public GameObject TicketPrefab;
	public GameObject ItemPrefab;
	public GameObject TicketParent;

	public List<GraphicalObject> go_Tickets = new List<GraphicalObject>();

	protected virtual void OnOnInitLayout(){}
	protected override void OnInitLayout(){
		// The margin is also published to the static sMargin.
		sMargin = margin;
		ItemPrefab.SetActive(false);
		TicketPrefab.SetActive(false);
	}
	
	protected virtual void OnOnDoLayout(){}
	protected override void OnDoLayout(){
		OnOnDoLayout();
	}
	protected virtual void OnCreateCellObjects(){}
	public void CreateCellObjects(){
		for(int i = 0; i < go_Tickets.Count; i++){
			go_Tickets[i].Destruct();
		}
		go_Tickets.Clear();
		OnCreateCellObjects();
	}

	protected virtual void OnReArrange(){}
	public void ReArrange(){
		
		// If MGUI.whl is centered on the parent, this point is its top-left corner, inset by
		// margin on both axes.
		MT.VecPos2(TicketParent.transform, MGUI.whl.width * -0.5f + margin, MGUI.whl.height * 0.5f - margin);
		Vector2 pos = Vector2.zero;

		for(int i = 0; i < go_Tickets.Count; i++){	
			var layout = (Layout_Ticket)go_Tickets[i].Layout;
			// posStart must be set before DoLayout; posEnd is read afterwards to place the next
			// ticket.
			layout.posStart = pos;
			layout.DoLayout();
			pos = layout.posEnd;
			pos.y -= margin;
		}
		OnReArrange();
	}
	

	protected virtual void OnOnReSet(){}
	protected override void OnReSet(){
		for(int i = 0; i < go_Tickets.Count; i++){
			Object.Destroy(go_Tickets[i].gameObject);
		}
		go_Tickets.Clear();
		OnOnReSet();
	}
}
