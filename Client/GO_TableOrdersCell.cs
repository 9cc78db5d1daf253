/*
 * Shows one row of a table's order list. The adapter groups the saved ordered items of one menu
 * item under a display quantity. Plus and Minus change that quantity before saving and mark the
 * table order changed, and a click opens the item editor. The layout uses one of three formats:
 * trash-table rows, rows in the order or editor view, and order-summary rows.
 */
using UnityEngine;
using System.Collections.Generic;
using Shark;
using Coffee.Common;
using Coffee.Business;
using Coffee.Data;

public class GO_TableOrdersCell : GraphicalObject {
	/// <summary>
	/// Both flags make UpdateText show the name in italics. unSavedQuan is cleared once Quan again
	/// equals the number of saved items.
	/// </summary>
	public bool unSaved;
	public bool unSavedQuan;

	public GO_TableOrder go_TableOrder;
	public GO_EditorItem go_EditorItem;
	public Adapter_TableOrdersCell adapter;
	public Layout_TableOrdersCell layoutC;

	#region Override Methods
	protected override void OnInit() {
		this.Layout = layoutC;
		layoutC.GO = layoutC.go = this;
	}
	#endregion

	public void OnClick() {
		// Clicks work only in the order view and never on the trash table.
		if (MGUI.UIState != GUIState.ViewOrder) { return; }
		if (go_TableOrder.adapter.table.ID == MGUI.TrashTableID) { return; }

		go_EditorItem.adapter.curGOTOCell = this;
		go_EditorItem.adapter.curAdapterTOCell = adapter;
		go_EditorItem.Show();
	}
	public void Plus() {
		if (MCheck.CanEditItem == false) { return; }

		// Quan goes up in place when it is below the saved count, for example 3 saved items at
		// Quan 2 becomes 3. It also goes up for a row with no saved items, note, discount or fee.
		// Any other case adds a new item with the same menu item and scale.
		if (adapter.Quan < adapter.orderedItems.Count ||
		    ((adapter.orderedItems.Count == 0) && string.IsNullOrEmpty(adapter.NoteText) &&
		    (adapter.Disc == null || adapter.Disc.IsEmpty) && (adapter.Fee == null || adapter.Fee.IsEmpty))) {
			adapter.Quan++;
			unSavedQuan = true;
			layoutC.UpdateText();
			go_TableOrder.MarkChanged(true);
		}
		else {
			go_TableOrder.AddItem(BusinessData<MenuItem, MenuItemData>.Get(adapter.MIID), adapter.Scale, Vector3.zero, 0, false);
		}
	}
	public void Minus() {
		// Quan stops at 0. Reducing it to or below the saved count needs delete permission, and
		// any change needs edit permission.
		if (adapter.Quan <= 0) { return; }
		if ((adapter.Quan <= adapter.orderedItems.Count) && MCheck.CanDelete == false) { return; }
		if (MCheck.CanEditItem == false) { return; }
		if (adapter.Quan <= 0) { return; }
		
		adapter.Quan--;
		unSavedQuan = true;
		layoutC.UpdateText();
		go_TableOrder.hasMenu = true;
		if (go_TableOrder.adapter.table.ID != MGUI.TrashTableID) {
			go_TableOrder.viewTable.Hide();
		}
		if (go_TableOrder.viewMenu.vState != ViewState.Shown && go_TableOrder.adapter.table.ID != MGUI.TrashTableID) {
			go_TableOrder.viewMenu.Show();
		}
		go_TableOrder.MarkChanged(true);
	}
}

[System.Serializable]
public class Adapter_TableOrdersCell : Adapter {
	internal GO_TableOrdersCell go;

	internal ulong MIID;
	internal OrderState OrderState;
	public bool TrashTable = false;

	public List<OrderedItem> orderedItems = new List<OrderedItem>();
	public AppliedFee Fee;
	public AppliedFee Disc;
	public string NoteText;
	public Price Price;
	public bool Scalable;

	public int Quan = 1;
	public decimal Scale = 1;
	
	
	/// <summary>
	/// A row made from one saved item has Quan 1. The order state is grey unless
	/// ViewTable.CanCheckOrderState is true. Without a MenuItem, Scalable stays false and Scale
	/// stays 1.
	/// </summary>
	public Adapter_TableOrdersCell(OrderedItem gOrderedItem, bool trashTable) {
		MT.L("AAA " + (gOrderedItem == null));
		if(gOrderedItem != null) {
			MT.L("BB " + (gOrderedItem.MenuItem != null));
			this.TrashTable = trashTable;

			this.orderedItems.Add(gOrderedItem);
			this.Name = gOrderedItem.Name;

			this.MIID = gOrderedItem.MenuItemID;
			this.Quan = 1;
			this.OrderState = (ViewTable.CanCheckOrderState) ? MT.CheckItemState(gOrderedItem) : OrderState.Gray;
			this.Disc = gOrderedItem.Discount.Clone();
			this.Fee = gOrderedItem.ExtraFee.Clone();
			this.NoteText = gOrderedItem.NoteText;
			this.Price = gOrderedItem.Price;

			if(gOrderedItem.MenuItem != null) {
				this.Scalable = gOrderedItem.MenuItem.Scalable;
				this.Scale = gOrderedItem.Scale;
			}
		}
	}
	Adapter_TableOrdersCell() {}
	/// <summary>
	/// A row for a menu item not yet ordered: it has no saved items and Quan 1.
	/// </summary>
	public Adapter_TableOrdersCell(MenuItem gMenuItem) { 
		this.MIID = gMenuItem.ID;
		this.Name = gMenuItem.Name;
		this.Price = gMenuItem.Price;
		this.Scalable = gMenuItem.Scalable;
	}
	/// <summary>
	/// Only MIID, Name, a cloned Price and Scale are copied. Quan goes back to 1, and saved items,
	/// note and fees stay empty.
	/// </summary>
	public Adapter_TableOrdersCell Clone() {
		return new Adapter_TableOrdersCell() {
			MIID = this.MIID,
			Name = this.Name,
			Price = this.Price.Clone(),
			Scale = this.Scale,
		};
	}
}

[System.Serializable]
public class Layout_TableOrdersCell : LayoutCell {
	internal GO_TableOrdersCell go;

	public UILabel lbName;
	public UILabel lbDetail;
	public UILabel lbQuan;
	public UILabel lbPrice;
	public GameObject iconNote;
	
	public GameObject buttMinus;
	public GameObject buttPlus;
	
	public UISprite bg;
	public UIWidget wg;
	public BoxCollider collie;
	/// <summary>
	/// Fee text from the last UpdateText. The name width shrinks from 220 to 145 when this is
	/// non-empty.
	/// </summary>
	string strFees = string.Empty;
	
	public int sizeList = 73;
	public int sizeSum = 66;

	#region Override Methods
	protected override void OnOnDoLayout() {
		bg.gameObject.SetActive(true);

		// Trash rows show blank quantity and price. The detail line shows time since the first
		// item's last update, that staff member's name and the note. The name is struck through
		// when Quan is 0.
		if (go.adapter.TrashTable && (go.adapter.orderedItems.Count > 0)) {
			iconNote.SetActive(false);
			string t_SDT = string.Empty;
			lbQuan.text = lbPrice.text = t_SDT;
			lbName.text = (go.adapter.Quan <= 0) ? MT.LbFormat("s", MT.LbColor(go.adapter.Name, Color.black)) + "\n" : go.adapter.Name + "\n";
			t_SDT = MT.TimeSpanText(MT.CorrectTime(go.adapter.orderedItems[0].LastUpdate)) + " " + Localization.Get("by") + " " + BusinessData<Staff, StaffData>.Get(go.adapter.orderedItems[0].LastStaff.ID).Name;
			lbDetail.text = t_SDT + " " + Localization.Get("from") + " " + go.adapter.NoteText;

			lbName.width = (string.IsNullOrEmpty(strFees)) ? 220 : 145;
			buttMinus.SetActive(Staff.CurrentStaff.IsAny(StaffPermissions.ViewOrderMinus));
			buttPlus.SetActive(false);

			bg.width = 355;
			lbName.fontSize = 27;
			lbQuan.fontSize = 33;
			lbDetail.fontSize = 20;

			MT.VecPos2(lbName.transform, -120, -33);
			MT.VecPos2(lbDetail.transform, 177, -52);
		}

		else if ((MGUI.UIState == GUIState.ViewOrder) || (MGUI.UIState == GUIState.EditorItem)) {
			iconNote.SetActive(!string.IsNullOrEmpty(go.adapter.NoteText));
			lbPrice.text = string.Empty;
			strFees = string.Empty;
			UpdateText();

			lbName.width = (string.IsNullOrEmpty(strFees)) ? 220 : 145;
			buttMinus.SetActive(true);
			buttPlus.SetActive(true);

			bg.width = 355;
			lbName.fontSize = 27;
			lbQuan.fontSize = 33;
			lbDetail.fontSize = 22;

			MT.VecPos2(lbName.transform, -120, -33);
			MT.VecPos2(lbDetail.transform, 82, -35);
			MT.VecPos2(lbQuan.transform, 148, -32);
		}

		else if (MGUI.UIState == GUIState.ViewOrderSum) {
			buttMinus.SetActive(false);
			buttPlus.SetActive(false);
			iconNote.SetActive(false);

			bg.width = 450;
			UpdateText();
			
			// Price is Quan times the first saved item's checkout price, so this branch needs at
			// least one saved item.
			lbPrice.text = (go.adapter.Quan * go.adapter.orderedItems[0].CheckoutPrice).ToString();
			lbName.fontSize = 22;
			lbName.text = go.adapter.orderedItems[0].Name + " (" + go.adapter.orderedItems[0].Price.ToShortString() + ")";
			lbQuan.fontSize = 22;
			lbDetail.fontSize = 22;
			MT.VecPos2(lbName.transform, -222, -35);
			MT.VecPos2(lbDetail.transform, 91, -35);
			MT.VecPos2(lbQuan.transform, 15, -35);
		}
	}
	#endregion
	
	/// <summary>
	/// The name gets layers of markup: strikethrough at Quan 0, italics while unsaved, and an
	/// order-state colour only once saved.
	/// </summary>
	public void UpdateText() {
		if(go.adapter.TrashTable == false) {
			lbName.text = go.adapter.Name;
			if(go.adapter.Quan <= 0) {
				lbName.text = MT.LbFormat("s", MT.LbColor(lbName.text, Color.black));
			}

			if(go.adapter.Scalable == true) {
				if(MGUI.UIState == GUIState.ViewOrderSum) {
					// Scalable items show weight and multiplier. The summary uses two lines at
					// full size; the list view puts them on a second line scaled to 0.7.
					lbQuan.text = go.adapter.Scale.ToString() + "[c][bebebe]kg[-][/c]\n" + "[c][bebebe]x[-][/c]" + go.adapter.Quan;
					lbQuan.transform.localScale = new Vector3(1f, 1f, 1f);
				} else {
					lbQuan.text = "\n" + go.adapter.Scale.ToString() + "[c][bebebe]kg[-][/c]" + " " + "[c][bebebe]x[-][/c]" + go.adapter.Quan;
					float t_scale = 0.7f;
					lbQuan.transform.localScale = new Vector3(t_scale, t_scale, 1);
				}
			} else {
				lbQuan.text = "[c][bebebe]x[-][/c]" + go.adapter.Quan;
				lbQuan.transform.localScale = new Vector3(1, 1, 1);
			}
	
			if (go.unSaved) {
				lbName.text = MT.LbFormat("i", MT.LbColor(lbName.text, Color.black));
			}
			// Going back to the saved count, for example Minus then Plus, clears unSavedQuan.
			if (go.unSavedQuan == true && go.adapter.Quan != go.adapter.orderedItems.Count) {
				lbName.text = MT.LbFormat("i", MT.LbColor(lbName.text, Color.black));
			}
			else {
				go.unSavedQuan = false;
			}

			if(!go.unSaved && !go.unSavedQuan && ViewTable.CanCheckOrderState) {
				if(go.adapter.OrderState == OrderState.Orange) {
					lbName.text = MT.LbColor(lbName.text, MC.JalmezaOrange);
				} else if(go.adapter.OrderState == OrderState.Green) {
					lbName.text = MT.LbColor(lbName.text, MC.ColDarker(Color.green, 2));
				}
			}

			// Fee and discount are added together. The fixed amount against the price decides the
			// prefix: positive gets "+", negative keeps its own sign, and zero leaves strFees
			// unchanged.
			Coffee.Data.AppliedFee t_afee = go.adapter.Fee + go.adapter.Disc;
			decimal t_aFeeTOT = (t_afee != null) ? t_afee.ToFixed(go.adapter.Price).Value : 0;
			if(t_afee != null && t_aFeeTOT > 0) { strFees = "+" + t_afee.ToPercentage(go.adapter.Price); }
			else if(t_afee != null && t_aFeeTOT < 0) { strFees = t_afee.ToPercentage(go.adapter.Price); }
			lbDetail.text = strFees;
		} else {
			lbName.text = (go.adapter.Quan <= 0) ? MT.LbFormat("s", MT.LbColor(go.adapter.Name, Color.black)) + "\n" : go.adapter.Name + "\n";
		}
	}
	/// <summary>
	/// The widget, background and collider all take the list height of 73. ReSizeForSum uses the
	/// summary height of 66 instead.
	/// </summary>
	public void ReSizeForList() {
		this.wg.height = this.bg.height = this.sizeList;
		this.collie.size = new Vector3(this.collie.size.x, this.sizeList, this.collie.size.z);
	}
	public void ReSizeForSum() {
		this.wg.height = this.bg.height = this.sizeSum;
		this.collie.size = new Vector3(this.collie.size.x, this.sizeSum, this.collie.size.z);
	}
}
