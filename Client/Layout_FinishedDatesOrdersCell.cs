/*
 * Draws a finished-orders list cell in one of two modes, chosen by the UI state. In ViewFODates it
 * shows the weekday and the dd/MM date from daData. In ViewFO it shows the table name, time, staff
 * and coloured checkout price from foData's order, or foData's friendly name when that order is
 * missing. A missing adapter, a null value for the current mode, or any other UI state hides the
 * cell and names it "zhidden". Every path except a null go ends by prefixing the object name with
 * "_".
 */
using UnityEngine;

using S = Coffee.Business;
using Data = Coffee.Data;
using System;

[Serializable]
public class Layout_FinishedDatesOrdersCell : LayoutCell
{
	internal string dayOfWeek;
	internal string date;
	internal string tableName;
	internal string staffName;
	internal string time;
	internal string price;
	internal string oid;

	internal GO_FinishedDatesOrdersCell go;
	public UILabel lbName;
	public UILabel lbDetail;
	public UISprite bgDA;
	public UISprite bgFO;
	
	protected override void OnOnDoLayout()
	{	
		// With no linked object the method returns before the "_" prefix is added.
		if(go == null)
		{
			return;
		}
		if(go.adapter == null)
		{
			go.gameObject.name = "zhidden";
			go.gameObject.SetActive(false);
		}
		else if(MGUI.UIState == GUIState.ViewFODates && go.adapter.daData != null)
		{
			this.dayOfWeek = MT.LocalizedDayOfWeek(go.adapter.daData.Value.DayOfWeek);
			// The weekday goes on a second line, under an empty first line.
			this.lbName.text = "\n" + this.dayOfWeek;

			this.date = go.adapter.daData.Value.ToString("dd/MM");
			
			// The object name and the detail label both get the date, for example "07/03", and the
			// label then gets a trailing newline.
			go.gameObject.name = lbDetail.text = this.date;
			lbDetail.text += "\n";
			bgDA.gameObject.SetActive(true);
			bgFO.gameObject.SetActive(false);
			go.gameObject.SetActive(true);
		}
		else if(MGUI.UIState == GUIState.ViewFODates && go.adapter.daData == null)
		{
			go.gameObject.name = "zhidden";
			go.gameObject.SetActive(false);
		}
		else if(MGUI.UIState == GUIState.ViewFO && go.adapter.foData != null)
		{
			DateTime date;
			if(go.adapter.foData.Order != null)
			{
				// The shown date and time come from the order's last update passed through
				// MT.CorrectTime.
				date = MT.CorrectTime(go.adapter.foData.Order.LastUpdate);
				dayOfWeek = MT.LocalizedDayOfWeek(date.DayOfWeek);
				
				this.date = date.ToString("dd/MM");
				this.time = date.ToString("HH:mm");

				this.price = go.adapter.foData.Order.CheckoutPrice;
				this.oid = go.adapter.foData.Order.ID.ToString();
				
				S.Table t = S.BusinessData<S.Table, Data.TableData>.Get(go.adapter.foData.Order.TableID);
				// When the lookup fails, the table name falls back to "#" plus the table ID, and
				// the staff name below does the same with the staff ID.
				tableName = t == null ? "#"+ go.adapter.foData.Order.TableID : t.Name;


				S.Staff s = S.BusinessData<S.Staff, Data.StaffData>.Get(go.adapter.foData.Order.LastStaffID);
				staffName = s == null ? "#"+ go.adapter.foData.Order.LastStaffID : s.Name;
			
				go.gameObject.name = lbName.text = this.tableName;
				lbName.text += "\n[sub] " + this.time;
				
				lbDetail.text = this.staffName
					+ "\n" + MT.LbColor(this.price, MC.JalmezaOrange);
			}
			else
			{
				go.gameObject.name = "Order==null";
				lbName.text = string.Empty;
				// Dashes in the friendly name become spaces, so "a-b" is shown as "a b".
				lbDetail.text = go.adapter.foData.FriendlyName.Replace("-", " ");
			}
			
			bgDA.gameObject.SetActive(false);
			bgFO.gameObject.SetActive(true);
			
			go.gameObject.SetActive(true);
		}
		else if(MGUI.UIState == GUIState.ViewFO && go.adapter.foData == null)
		{
			go.gameObject.name = "zhidden";
			go.gameObject.SetActive(false);
		}
		else
		{
			go.gameObject.name = "zhidden";
			go.gameObject.SetActive(false);
		}
		
		// For example, a hidden cell ends up named "_zhidden".
		go.gameObject.name = "_" + go.gameObject.name;
	}
}
