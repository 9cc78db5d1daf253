/*
 * Creates one ticket object per adapter ticket, skipping Served tickets when go.filtered is set,
 * then rearranges them.
 */
using UnityEngine;
using System;
using Coffee.Business;

[Serializable]
public class Layout_Bar : Layout_TicketsGrid
{
    internal GO_Bar go;

    protected override void OnOnDoLayout()
    {
        CreateCellObjects();
        ReArrange();
    }

    protected override void OnCreateCellObjects()
    {
        for (int i = 0; i < go.adapter.adapter_Tickets.Count; i++)
        {
            if (go.filtered && go.adapter.adapter_Tickets[i].bState == BarState.Served)
                continue;
            // Init runs before the adapter is assigned and the object is activated.
            GO_BarsTicket ticket = NGUITools.AddChild(TicketParent, TicketPrefab).GetComponent<GO_BarsTicket>();
            ticket.Init();
            ticket.Adapter = ticket.adapter = go.adapter.adapter_Tickets[i];
            ticket.gameObject.SetActive(true);
            go_Tickets.Add(ticket);
        }
    }
}
