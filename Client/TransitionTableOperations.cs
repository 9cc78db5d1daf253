/*
 * Drives the drag-and-drop of one table's order onto another table. StartDragging and OnDragMove
 * make a small widget follow the drag. StartOperationIfPossible checks the drop target, and
 * OpenTableOpChosing either moves the order at once or grows the widget into a choice panel.
 * opState records the current phase, and DoneTween finishes each phase according to it. Option A
 * merges or moves the whole order. Option B opens a two-column split view, built from grouped
 * SplitItems, that MoveObj edits. ConfirmSplit then works out which items changed sides, and
 * DoSplit sends them with SplitOrderTo once the hide tween completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Coffee.Business;
using Coffee.Data;

public class TransitionTableOperations : MonoBehaviour
{
    /// <summary>
    /// Current phase. DoneTween, ShowDataTableA/B and MoveObj all branch on it.
    /// </summary>
    public TableOpState opState = TableOpState.Hidden;

    public UIRoot uiRoot;
    public ViewTable viewTable;
    public UIWidget wg;
    public UILabel lbTableName;
    public Table draggingTable, droppedOnTable;
    public UISprite bgChooseButtA;  //Normal & Merge
    public UISprite bgChooseButtB;  //Split
    private Color tableColor;
    public UILabel lbButtA, lbButtB;
    public UILabel lbTableA, lbTableB;
    public BoxCollider bgCollie;
    public UI2DSprite iconButtA;
    public Sprite iconMerge,iconMove;
    /// <summary>
    /// Saved when a drop is accepted and reused by OpenTableOpChosing to place the panel at the
    /// drop target.
    /// </summary>
    private Vector3 droppedOnPos, droppedOnOffset;
    public UIPlayTween twPlayChoseOp;
    public GameObject grChoseOp;    //Normal & Merge Group
    public GameObject grSplitTable;
    public GameObject dimBG;
    public GameObject buttClose;
    public GameObject loadingIndicator;
    public KBSearch kbSearch;

    // Split: ---------
    public Transform scrollBar;
    public TweenPosition twPos;
    public TweenWidth twW;
    public TweenHeight twH;
    public UIWidget whl;
    /// <summary>
    /// Split panel width, set in OperationOptionB. It sizes both columns, is passed to
    /// RefreshDisplay, and is the start width when HideTableSplitting shrinks the panel.
    /// </summary>
    public int sizeX;
    public UIWidget wgTableA,wgTableB;
    public UISprite padBG;
    public UIScrollView scrollParent;
    public GameObject listPrefab;
    /// <summary>
    /// Grouped rows for the dragged table (A) and the dropped-on table (B). Only these lists and
    /// the refs inside them change while splitting; the tables' orders stay untouched until
    /// DoSplit.
    /// </summary>
    private List<SplitItem> itemsA=new List<SplitItem>(),itemsB=new List<SplitItem>();
    public List<SplitObj> Objs = new List<SplitObj>();
    public GameObject dimTableA, dimTableB;
    public TweenPosition twFlyPos;
    public TweenWidth twFlyW;
    public UIPlayTween twFlyPlay;
    /// <summary>
    /// Set by ConfirmSplit so the HidingSplit branch of DoneTween runs DoSplit instead of returning
    /// to the choice panel. DoSplit clears it again.
    /// </summary>
    private bool ConfirmingSplit;
    /// <summary>
    /// Items that started on one table and now sit in the other column. ConfirmSplit fills these
    /// lists and DoSplit sends them.
    /// </summary>
    private List<OrderedItem> notLongerOnA = new List<OrderedItem>(), notLongerOnB = new List<OrderedItem>();

    /// <summary>
    /// Resets the widget to its 100x100 drag size, hides every group, then deactivates the whole
    /// object until a drag starts.
    /// </summary>
    void Start()
    {
        wg.width = wg.height = 100;
        lbTableName.text = string.Empty;
        grChoseOp.SetActive(false);
        grSplitTable.SetActive(false);

        dimBG.SetActive(false);
        buttClose.SetActive(false);

        gameObject.SetActive(false);
        loadingIndicator.SetActive(false);
    }

    /// <summary>
    /// The colour derived from gTableColor is kept in tableColor, because ShowDataTableA/B later
    /// derive the inactive column's label colour from it. The collider stays disabled until the
    /// choice panel has finished opening.
    /// </summary>
    public void StartDragging(Vector3 pos, Vector3 offSet, Table gDraggingTable, Color gTableColor)
    {
        tableColor = MC.ColDarker(gTableColor);
        UISprite bgCollieSprite=bgCollie.GetComponent<UISprite>();
        Color col = tableColor;
        bgChooseButtB.color= col;
        bgChooseButtA.color = col;
        bgCollieSprite.color = col;
        bgCollie.enabled=false;
        grChoseOp.SetActive(false);

        dimBG.SetActive(false);
        buttClose.SetActive(false);

        wg.width = wg.height = 100;
        // The offset is added to localPosition after the world position is set, so offSet is in
        // the widget's local units.
        transform.position = pos;
        transform.localPosition += offSet;
        draggingTable = gDraggingTable;
        lbTableName.text = draggingTable.Name;
        lbTableName.gameObject.SetActive(true);
    }

    public void OnDragMove(Vector2 delta)
    {
        // Scales the screen-pixel delta into UI units. For example, with pixelSizeAdjustment 2, a
        // 5-pixel drag moves the widget 10 units.
        transform.localPosition += (Vector3)delta * uiRoot.pixelSizeAdjustment;
    }

    /// <summary>
    /// Rejects the drop and hides the widget when the target has no EntityTable, no dbRef, or is
    /// the dragged table itself. Dropping a table on itself is allowed only when that entity is an
    /// online table.
    /// </summary>
    public bool StartOperationIfPossible(GameObject droppedOnGO, Vector3 offSet)
    {
        EntityTable tableEnt = droppedOnGO.GetComponent<EntityTable>();
        if (tableEnt == null)
        {
            gameObject.SetActive(false);
            return false;
        }
        if (tableEnt.dbRef == null)
        {
            gameObject.SetActive(false);
            return false;
        }
        if (tableEnt.dbRef.ID == draggingTable.ID&&!tableEnt.isOnlineTable)
        {
            gameObject.SetActive(false);
            return false;
        }
        else
        {
            droppedOnTable = tableEnt.dbRef;
            droppedOnPos = droppedOnGO.transform.position;
            droppedOnOffset = offSet;
            
            OpenTableOpChosing();
            return true;
        }
    }

    public void OpenTableOpChosing()
    {
        kbSearch.Hide();
        // A drag that starts from the trash table opens nothing here.
        if (draggingTable.ID == MGUI.TrashTableID) { return; }
        // An online table dropped on a free online table skips the choice panel and moves straight
        // away.
        if (draggingTable.IsOnline && droppedOnTable.IsOnline && droppedOnTable.IsFree)
        {
            StartCoroutine(ExecuteOperationOptionA(false));
            return;
        }
        // The panel grows from the 100x100 drag widget to 444x222, starting at the drop point.
        twW.from = 100;
        twW.to = 444;
        twH.from = 100;
        twH.to = 222;
        transform.position = droppedOnPos;
        transform.localPosition += droppedOnOffset;
        twPos.from = transform.localPosition;

        lbTableName.gameObject.SetActive(false);
        dimBG.SetActive(true);
        // 206 and 95 are 16 less than half of 444 and 222. OperationOptionB uses the same inset
        // for the close button, sizeX*0.5f-16.
        MT.VecPos2(buttClose.transform, 206, 95);

        opState = TableOpState.OpeningChoseOp;
        MGUI.UIState = GUIState.TableOpChossing;
        twPlayChoseOp.Play(true);
    }

    public void DoneTween()
    {
        // Panel finished shrinking: everything is switched off and the state returns to Hidden.
        if (opState == TableOpState.HidingChoseOp)
        {
            dimBG.SetActive(false);
            MGUI.UIGoBackCallBack();
            opState = TableOpState.Hidden;
            gameObject.SetActive(false);
        }
        else if (opState == TableOpState.OpeningChoseOp)
        {
            // Panel finished opening. Button A reads Merge when the target already has an order
            // and Move otherwise, matching the choice made in OperationOptionA.
            bgCollie.enabled = true;
            if (droppedOnTable.Order != null)
            {
                lbButtA.text = (Localization.Get("str-Merge") + " " +
                    draggingTable.Name + " " +
                    Localization.Get("str-With") + " " + 
                    droppedOnTable.Name);
                iconButtA.sprite2D = iconMerge;
            }
            else
            {
                lbButtA.text = (Localization.Get("str-Move") + " " +
                    draggingTable.Name + " " +
                    Localization.Get("str-to") + " " +
                    droppedOnTable.Name);
                iconButtA.sprite2D = iconMove;
            }
            lbButtB.text = (Localization.Get("str-Split") + " " +
                    draggingTable.Name + " " +
                    Localization.Get("str-to") + " " +
                    droppedOnTable.Name);
            grChoseOp.SetActive(true);
            buttClose.SetActive(true);
            opState = TableOpState.ChosingOp;
        }
        else if (opState == TableOpState.HidingSplit)
        {
            // Split view finished shrinking back to the choice panel. Without a pending
            // confirmation the user simply chooses again.
            if (!ConfirmingSplit)
            {
                grChoseOp.SetActive(true);
                buttClose.SetActive(true);
                opState = TableOpState.ChosingOp;
                MGUI.UIGoBackCallBack();
            }
            else
            {
                MGUI.UIGoBackCallBack();
                lbTableName.text = (Localization.Get("str-Splitting"));
                lbTableName.gameObject.SetActive(true);
                loadingIndicator.SetActive(true);
                // DoSplit runs 0.2 s later. The IsInvoking check stops a second call to DoneTween
                // from scheduling it twice.
                if (!IsInvoking("DoSplit")) { Invoke("DoSplit", 0.2f); }
            }
        }
        else if (opState == TableOpState.OpeningSplit)
        {
            // Split view finished opening. Both tables are grouped into rows and column A is shown
            // first.
            lbTableA.text = draggingTable.Name;
            lbTableB.text = droppedOnTable.Name;
            padBG.spriteName = "PAD-Round half";
            scrollBar.gameObject.SetActive(true);
            grSplitTable.SetActive(true);
            buttClose.SetActive(true);
            BindDataTableA();
            BindDataTableB();
            ShowDataTableA();
        }
    }

    /// <summary>
    /// The endpoints are set back to the choice panel sizes so that playing in reverse shrinks the
    /// panel to 100x100. The HidingChoseOp branch of DoneTween then finishes the close.
    /// </summary>
    public void HideTableOpChosing()
    {
        twW.from = 100;
        twW.to = 444;
        twH.from = 100;
        twH.to = 222;

        draggingTable = null;
        droppedOnTable = null;

        buttClose.SetActive(false);
        grChoseOp.SetActive(false);
        opState = TableOpState.HidingChoseOp;
        twPlayChoseOp.Play(false);
    }

    public void OperationOptionA() //Normal Move & Merge
    {
        // Without the floor-plan permission the tap does nothing.
        if (!MCheck.Permission(StaffPermissions.Back__Manage_Floor_Plan)) { return; }

        grChoseOp.SetActive(false);
        lbTableName.gameObject.SetActive(true);
        loadingIndicator.SetActive(true);
        // Merging is chosen when the target table already has an order; otherwise the order is
        // moved.
        StartCoroutine(ExecuteOperationOptionA(droppedOnTable.Order != null));
    }

    private IEnumerator ExecuteOperationOptionA(bool isMerge)
    {
        if (isMerge)
        {lbTableName.text=Localization.Get("str-Merging");}
        else{lbTableName.text=Localization.Get("str-Moving");}
        // The wait lets at least one frame draw the new label and the loading indicator before
        // MergeOrderTo or MoveOrderTo runs.
        yield return new WaitForSeconds(0.1f);
        bool success = false;
        if (isMerge)
        {
            success = draggingTable.MergeOrderTo(droppedOnTable);
        }
        else
        {
            success = draggingTable.MoveOrderTo(droppedOnTable);
        }

        if (success)
        {
            if (isMerge) { MGUI.Toast(ToastType.Normal, 1, Localization.Get("Tst-MergingDone")); }
            else { MGUI.Toast(ToastType.Normal, 1, Localization.Get("Tst-MovingDone")); }
        }
        else
        {
            if (isMerge) { MGUI.Toast(ToastType.Normal, 2, Localization.Get("Tst-MergingFailed")); }
            else { MGUI.Toast(ToastType.Normal, 2, Localization.Get("Tst-MovingFailed")); }
        }
        lbTableName.text = string.Empty;
        loadingIndicator.SetActive(false);
        grChoseOp.SetActive(true);
        lbTableName.gameObject.SetActive(false);
        // On success the operation panel always ends Hidden. On failure it closes only in the
        // ViewT state; elsewhere it stays open with the choice buttons shown again.
        if (success)
        {
            if (MGUI.UIState != GUIState.ViewT)
            {
                MGUI.UIGoBack();
            }
            else
            {
                HideTableOpChosing();
            }
            dimBG.SetActive(false);
            opState = TableOpState.Hidden;
            gameObject.SetActive(false);
        }
        else
        {
            if (MGUI.UIState == GUIState.ViewT)
            {
                HideTableOpChosing();
                dimBG.SetActive(false);
                opState = TableOpState.Hidden;
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Grows the 444x222 choice panel into the split view, sizeX wide and 800 high, moved down 40.
    /// For example, a whl width of 580 gives sizeX 560, and any width above 600 gives 600.
    /// </summary>
    public void OperationOptionB()  // Split
    {
        if (!MCheck.Permission(StaffPermissions.Back__Manage_Floor_Plan)) { return; }

        grChoseOp.SetActive(false);
        buttClose.SetActive(false);
        twPos.from = Vector3.zero;
        twPos.to = new Vector3(0, -40, 0);
        twW.from = 444;
        twH.from = 222;
        twH.to = 800;
        if (whl.width > 600) { sizeX = 600; }
        else { sizeX = whl.width - 20; }
        twW.to = sizeX;
        MT.VecPos(scrollBar,1, sizeX * (-0.5f) + 5);
        // Each column is floor(sizeX/2 - 2.5) wide and centred at ∓(sizeX/4 + 1.25). With sizeX
        // 600 the columns are 297 wide at ∓151.25, about 5.5 apart.
        wgTableA.width = wgTableB.width = Mathf.FloorToInt(sizeX * 0.5f - 2.5f);
        MT.VecPos(wgTableA.transform, 1, sizeX * (-0.25f)-1.25f);
        MT.VecPos(wgTableB.transform,1, sizeX * (0.25f)+1.25f);
        MT.VecPos2(buttClose.transform, sizeX*0.5f-16, 426);

        // Restarts the tweens from the new from-values set above.
        twPos.ResetToBeginning();
        twW.ResetToBeginning();
        twH.ResetToBeginning();
        twPlayChoseOp.Play(true);
        MGUI.UIState = GUIState.TableOpSplitting;
        opState = TableOpState.OpeningSplit;
    }

    /// <summary>
    /// Plays forward with the from and to values swapped, so the split view shrinks back to
    /// 444x222. The row lists are cleared, but notLongerOnA and notLongerOnB are separate lists and
    /// are kept for DoSplit.
    /// </summary>
    public void HideTableSplitting()
    {
        twPos.from = new Vector3(0,-40,0);
        twPos.to = Vector3.zero;
        twW.from = sizeX;
        twW.to = 444;
        twH.from = 800;
        twH.to = 222;

        padBG.spriteName = "PAD-Round";
        buttClose.SetActive(false);
        grSplitTable.SetActive(false);
        MT.VecPos2(buttClose.transform, 206, 95);
        itemsA.Clear();
        itemsB.Clear();
        opState = TableOpState.HidingSplit;
        twPos.ResetToBeginning();
        twW.ResetToBeginning();
        twH.ResetToBeginning();
        twPlayChoseOp.Play(true);
    }

    /// <summary>
    /// Groups the dragged table's items by menu item, extra fee, discount and note. Each group's
    /// first item builds the row, Quan becomes the group size, and the remaining items are appended
    /// to refs. For example, three equal items plus one different item give two rows with Quan 3
    /// and 1. A row already at index i is reused instead of replaced.
    /// </summary>
    private void BindDataTableA()
    {
        if (draggingTable.Order != null && draggingTable.Order.Items.Length > 0)
        {
            Dictionary<string, List<OrderedItem>> dicAd = new Dictionary<string, List<OrderedItem>>();
            foreach(OrderedItem it in draggingTable.Order.Items)
            {
                string key = it.MenuItemID + "_" + (string)it.ExtraFee + "_" + (string)it.Discount + "_" + it.NoteText;
                if (!dicAd.ContainsKey(key)) { dicAd[key] = new List<OrderedItem>(); }
                dicAd[key].Add(it);
            }
            int i = 0;
            foreach (KeyValuePair<string, List<OrderedItem>> pair in dicAd)
            {
                if (itemsA.Count <= i)
                {
                    itemsA.Add(new SplitItem(pair.Value[0]));
                }
                pair.Value.RemoveAt(0);
                itemsA[i].Quan = pair.Value.Count + 1;
                itemsA[i].refs.AddRange(pair.Value);
                i++;
            }
        }
    }

    /// <summary>
    /// Builds itemsB from the dropped-on table with the same grouping as BindDataTableA.
    /// </summary>
    private void BindDataTableB()
    {
        if (droppedOnTable.Order != null && droppedOnTable.Order.Items.Length > 0)
        {
            Dictionary<string, List<OrderedItem>> dicAd = new Dictionary<string, List<OrderedItem>>();
            foreach (OrderedItem it in droppedOnTable.Order.Items)
            {
                string key = it.MenuItemID + "_" + (string)it.ExtraFee + "_" + (string)it.Discount + "_" + it.NoteText;
                if (!dicAd.ContainsKey(key)) { dicAd[key] = new List<OrderedItem>(); }
                dicAd[key].Add(it);
            }
            int i = 0;
            foreach (KeyValuePair<string, List<OrderedItem>> pair in dicAd)
            {
                if (itemsB.Count <= i)
                {
                    itemsB.Add(new SplitItem(pair.Value[0]));
                }
                pair.Value.RemoveAt(0);
                itemsB[i].Quan = pair.Value.Count + 1;
                itemsB[i].refs.AddRange(pair.Value);
                i++;
            }
        }
    }

    /// <summary>
    /// Does nothing while column A is already shown. Otherwise every pooled row is released, then
    /// each itemsA entry takes a free row or a new child of listPrefab, and ReArrange stacks the
    /// rows.
    /// </summary>
    public void ShowDataTableA()
    {
        if (opState == TableOpState.SplittingA) {return;}
        lbTableA.color = Color.white;
        lbTableB.color = MC.ColDarker(tableColor, 2);
        dimTableA.SetActive(false);
        dimTableB.SetActive(true);
        for (int i = 0; i < Objs.Count; i++)
        {
            Objs[i].ReSet();
            Objs[i].data = null;
        }
        for(int i = 0; i < itemsA.Count; i++)
        {
            SplitObj ent = GetFreeEntFromPool();
            if(ent==null)
            {
                ent = NGUITools.AddChild(scrollParent.gameObject, listPrefab).GetComponent<SplitObj>();
                Objs.Add(ent);
            }
            ent.data = itemsA[i];
            ent.needRefresh = true;
            ent.RefreshDisplay(sizeX,true);
        }
        ReArrange();
        opState = TableOpState.SplittingA;
    }

    /// <summary>
    /// Mirror of ShowDataTableA for itemsB. RefreshDisplay gets false here instead of true.
    /// </summary>
    public void ShowDataTableB()
    {
        if (opState == TableOpState.SplittingB) { return; }
        lbTableA.color =  MC.ColDarker(tableColor, 2);
        lbTableB.color = Color.white;
        dimTableA.SetActive(true);
        dimTableB.SetActive(false);
        for (int i = 0; i < Objs.Count; i++)
        {
            Objs[i].ReSet();
            Objs[i].data = null;
        }
        for (int i = 0; i < itemsB.Count; i++)
        {
            SplitObj ent = GetFreeEntFromPool();
            if (ent == null)
            {
                ent = NGUITools.AddChild(scrollParent.gameObject, listPrefab).GetComponent<SplitObj>();
                Objs.Add(ent);
            }
            ent.data = itemsB[i];
            ent.needRefresh = true;
            ent.RefreshDisplay(sizeX, false);
        }
        ReArrange();
        opState = TableOpState.SplittingB;
    }

    /// <summary>
    /// Stacks the rows that have data from y=0 downward, each placed at its centre. For example,
    /// bounds heights 40 and 60 become 50 and 70, which puts the rows at -25 and -85. Rows without
    /// data are deactivated.
    /// </summary>
    public void ReArrange()
    {
        scrollParent.ResetPosition();
        float newY = 0;
        for (int i = 0; i < Objs.Count; i++)
        {
            if (Objs[i].data != null)
            {
                float objH = Mathf.RoundToInt(NGUIMath.CalculateRelativeWidgetBounds(
                            Objs[i].transform, false).size.y) + 10;
                MT.VecPos(Objs[i].transform, 2, newY - objH * 0.5f);
                newY -= objH;
            }
            else
            {
                Objs[i].gameObject.SetActive(false);
            }
        }
        scrollParent.ResetPosition();
    }

    /// <summary>
    /// Moves one entry of the row, or all of them when all is true, to the opposite column. Each
    /// entry joins the first row there that IsEqual matches, or starts a new row. A row whose Quan
    /// reaches zero is removed from its list.
    /// </summary>
    public void MoveObj(SplitObj gObj,bool all)
    {
        if (opState == TableOpState.SplittingA)
        {
            while (gObj.data.refs.Count > 0)
            {
                bool addNewItem = false;
                for (int i = 0; i < itemsB.Count; i++)
                {
                    if (itemsB[i].IsEqual(gObj.data.refs[0]))
                    {
                        itemsB[i].Quan++;
                        itemsB[i].refs.Add(gObj.data.refs[0]);
                        addNewItem = true;
                        break;
                    }
                }
                if (!addNewItem) { itemsB.Add(new SplitItem(gObj.data.refs[0])); }
                gObj.data.refs.RemoveAt(0);
                gObj.data.Quan--;
                if (!all) { break; }
            }
            if (gObj.data.Quan <= 0) { itemsA.Remove(gObj.data); }

            // opState is set away from SplittingA so that ShowDataTableA's guard lets it redraw
            // the same column; the redraw then sets SplittingA again.
            opState = TableOpState.OpeningSplit;
            ShowDataTableA();
        }
        else if (opState == TableOpState.SplittingB)
        {
            while (gObj.data.refs.Count > 0)
            {
                bool addNewItem = false;
                for (int i = 0; i < itemsA.Count; i++)
                {
                    if (itemsA[i].IsEqual(gObj.data.refs[0]))
                    {
                        itemsA[i].Quan++;
                        itemsA[i].refs.Add(gObj.data.refs[0]);
                        addNewItem = true;
                        break;
                    }
                }
                if (!addNewItem) { itemsA.Add(new SplitItem(gObj.data.refs[0])); }
                gObj.data.refs.RemoveAt(0);
                gObj.data.Quan--;
                if (!all) { break; }
            }
            if (gObj.data.Quan <= 0) { itemsB.Remove(gObj.data); }

            opState = TableOpState.OpeningSplit;
            ShowDataTableB();
        }

        // The fly tween starts at the tapped row's width and position. Because opState again names
        // the column just shown, the checks below send the tween to the other column.
        twFlyW.ResetToBeginning();
        twFlyPos.ResetToBeginning();
        twFlyW.from = gObj.wg.width;
        twFlyPlay.Play(true);
        twFlyPos.transform.position = gObj.transform.position;
        twFlyPos.from = twFlyPos.transform.localPosition;
        if (opState == TableOpState.SplittingA)
        {
            twFlyPos.to = wgTableB.transform.localPosition;
        }
        else if (opState == TableOpState.SplittingB)
        {
            twFlyPos.to = wgTableA.transform.localPosition;
        }

    }

    /// <summary>
    /// Collects the IDs in each table's actual order, which MoveObj never changes. Column B entries
    /// whose IDs came from A go to notLongerOnA, and column A entries from B go to notLongerOnB.
    /// Items that stayed on their own side are ignored.
    /// </summary>
    public void ConfirmSplit()
    {
        List<ulong> A = new List<ulong>();
        if (draggingTable.Order != null)
        {
            for (int i = 0; i < draggingTable.Order.Items.Length; i++)
            {
                A.Add(draggingTable.Order.Items[i].ID);
            }
        }
        List<ulong> B = new List<ulong>();
        if (droppedOnTable.Order != null)
        {
            for (int i = 0; i < droppedOnTable.Order.Items.Length; i++)
            {
                B.Add(droppedOnTable.Order.Items[i].ID);
            }
        }
        notLongerOnA.Clear();
        for (int i = 0; i < itemsB.Count; i++)
        {
            for (int j = 0; j < itemsB[i].refs.Count; j++)
            {
                if (A.Contains(itemsB[i].refs[j].ID))
                {
                    notLongerOnA.Add(itemsB[i].refs[j]);
                }
            }
        }
        notLongerOnB.Clear();
        for (int i = 0; i < itemsA.Count; i++)
        {
            for (int j = 0; j < itemsA[i].refs.Count; j++)
            {
                if (B.Contains(itemsA[i].refs[j].ID))
                {
                    notLongerOnB.Add(itemsA[i].refs[j]);
                }
            }
        }
        ConfirmingSplit = true;
        MGUI.UIGoBack();
    }

    private void DoSplit()
    {
        // Each non-empty direction is sent on its own, and a failure in either marks the whole
        // split as failed.
        bool success = true;
        if (notLongerOnA.Count > 0 && notLongerOnA.Count > 0)
        {
            if (!draggingTable.SplitOrderTo(droppedOnTable, notLongerOnA.ToArray())) { Debug.Log("error A"); success = false; }
        }
        if (notLongerOnB.Count > 0 && notLongerOnB.Count>0)
        {
            if (!droppedOnTable.SplitOrderTo(draggingTable, notLongerOnB.ToArray())) { Debug.Log("error B"); success = false; }
        }
        if(success)
        {
            MGUI.Toast(ToastType.Normal, 1, Localization.Get("Tst-SplitDone"));
        }
        else{
            MGUI.Toast(ToastType.Normal, 2, Localization.Get("Tst-SplitFailed"));
        }
        lbTableName.gameObject.SetActive(false);
        loadingIndicator.SetActive(false);
        ConfirmingSplit = false;
        // On success all split state is dropped. On failure the split view is reopened through
        // OperationOptionB.
        if (success)
        {
            draggingTable = null;
            droppedOnTable = null;
            itemsA.Clear();
            itemsB.Clear();
            notLongerOnA.Clear();
            notLongerOnB.Clear();
            MGUI.InTransition = false;
            MGUI.UIGoBack();
        }
        else
        {
            OperationOptionB();
        }
    }

    /// <summary>
    /// Returns the first pooled row without data, or null so the caller creates one.
    /// </summary>
    private SplitObj GetFreeEntFromPool()
    {
        for(int i=0;i<Objs.Count;i++)
        {
            if (Objs[i].data == null)
            {
                return Objs[i];
            }
        }
        return null;
    }
}
/// <summary>
/// Hiding and Opening values are tween phases that DoneTween resolves. SplittingA and SplittingB
/// record which column the split view currently shows.
/// </summary>
public enum TableOpState
{
    HidingChoseOp,OpeningChoseOp,ChosingOp,
    Hidden,
    HidingSplit,OpeningSplit,SplittingA,SplittingB
}
