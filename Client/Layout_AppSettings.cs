/*
 * Lays out the app settings list. The log-out button shows only for a staff with RoomDesign
 * permission while Shop.HostStarted is true, then labels are refreshed, one cell is bound per
 * child adapter and the panel is rearranged. OnReArrange sizes the clip region to the content
 * height, capped at the screen height.
 */
using UnityEngine;
using Coffee.Business;
using Coffee.Data;
using Coffee.Common;

[System.Serializable]
public class Layout_AppSettings : LayoutList
{
    internal GO_AppSettings go;

    public UILabel lbButtUpdate;

    public UILabel lbTitle;

    public GameObject buttShopLogOut;

    public GameObject	buttApplyChanges;

    override protected void OnOnDoLayout()
    {
        buttShopLogOut.SetActive(Staff.CurrentStaff != null && Staff.CurrentStaff.IsAny(StaffPermissions.RoomDesign) && Shop.HostStarted);

        UpdateVisual();

        CreateCellObjects();

        ReArrange();
    }

    override protected void OnCreateCellObjects()
    {
        for ( int i = 0; i < Cells.Count; ++i )
        {
            // Cell i is bound to curChildAdapters[i]; the cell count comes from NeededCellCount,
            // which Trans_AppSettings sets from the same list.
            Cells[i].Adapter = ((GO_AppSettingsCell)Cells[i]).adapter = go.adapter.curChildAdapters[i];
            Cells[i].Init();
			Cells[i].LayOuting();
        }
    }

    override protected void OnReArrange()
    {
        // The top group sits at half the visible height, which is the content height capped at the
        // screen height.
        MT.VecPos(go.trans.GrOtherObjTop.transform, 2,
            go.trans.Size.y < MGUI.whl.height
                ? go.trans.Size.y * .5f
                : MGUI.whl.height * .5f);

        var panel = GO.ContentGr.GetComponent<UIPanel>();

        if (go.trans.Size.y < MGUI.whl.height)
        {
            // Clip height is the visible height minus the top group and padding. Example: content
            // 600, screen 1080, top group 100, padding 10 gives 490.
            panel.baseClipRegion = new Vector4(panel.baseClipRegion.x, panel.baseClipRegion.y, panel.baseClipRegion.z, go.trans.Size.y - go.trans.grOtherSize - Padding);
            MT.VecPos(panel.transform, 2, go.trans.Size.y * .5f - go.trans.grOtherSize - Padding);
        }
        else
        {
            panel.baseClipRegion = new Vector4(panel.baseClipRegion.x, panel.baseClipRegion.y, panel.baseClipRegion.z, MGUI.whl.height - go.trans.grOtherSize - Padding);
            MT.VecPos(panel.transform, 2, MGUI.whl.height * .5f - go.trans.grOtherSize - Padding);
        }

        // Shifting the clip down by half its height keeps the visible region starting at the top.
        panel.clipOffset = new Vector2(0, panel.baseClipRegion.w * -.5f);
    }

    public void UpdateVisual()
    {
        if (MGUI.UIState != GUIState.ViewSettings)
        {
            return;
        }

        if (go == null || go.adapter == null)
        {
            return;
        }
        buttApplyChanges.SetActive(go.adapter.changed);

        lbButtUpdate.text = Localization.Get("st-bt-Update");

        // Progress is downloaded bytes over size, rounded to a percent; 512 of 2048 bytes shows
        // 25%. With no update and no download it shows the finished state and clears
        // timeToUpdateButtUpdate.
        if (Updator.UpdateAvailable == false && Updator.DownloadingInformation != null)
        {
        	lbButtUpdate.text = (Localization.Get("st-bt-Updating") + Mathf.RoundToInt(((float) Updator.DownloadedByteCount) / Updator.DownloadingInformation.Size * 100) + "%");
        }
        else if (Updator.UpdateAvailable == false && Updator.DownloadingInformation == null)
        {
        	lbButtUpdate.text = Localization.Get("st-bt-Updated");
        	go.timeToUpdateButtUpdate = 0;
        }

        lbTitle.text = Localization.Get( "st-lb-VwName" ) + " (" + Operator.SAppVersionName + ")";

		if ( Cells.Count > 0 )
		{
			for ( int i = 0; i < Cells.Count; ++i )
			{
			  Cells[i].LayOuting();
			}
		}
    }
}
