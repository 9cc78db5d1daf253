/*
 * A list cell that shows one staff member's name and picture; clicking it passes the cell to the
 * owning GO_Action through LoginThis.
 */
using UnityEngine;
using System;

public class GO_ActionCell : GraphicalObject {
	public GO_Action goAction;
	public Adapter_ActionCell adapter;
	public Layout_ActionCell layoutC;

	protected override void OnInit(){
		// The layout gets a back-reference to this cell under both its base GO and its typed go
		// field, so base and typed code reach the same object.
		this.Layout = layoutC;
		layoutC.GO = layoutC.go = this;

	}

	public void OnClick(){
		goAction.LoginThis(this);
	}


}

[System.Serializable]
public class Adapter_ActionCell : Adapter{
	internal GO_ActionCell go;
	internal Coffee.Business.Staff staff;

	public Adapter_ActionCell(Coffee.Business.Staff gStaff){
		staff = gStaff;
		Name = staff.Name;
	}
}
[System.Serializable]
public class Layout_ActionCell :LayoutCell{
	internal GO_ActionCell go;
	public UILabel lb;
	public UITexture img;
	public Texture defaultImg;
	bool imageLoaded;
	/// <summary>
	/// Starts at GlobalSettings.BeginOfTime; LoadIMG compares the staff member's LastImageUpdate
	/// against this value.
	/// </summary>
	public DateTime imgLastUpdate = Coffee.Common.GlobalSettings.BeginOfTime;

	protected override void OnOnDoLayout(){
		lb.text = GO.Adapter.Name;
	}

	public void LoadIMG(){
		// && binds tighter than ||, so a decode happens when the staff image is newer than the
		// last decode, or when no decode has happened yet; in both cases ImageLoaded must be true.
		if(imgLastUpdate < go.adapter.staff.LastImageUpdate && go.adapter.staff.ImageLoaded || !imageLoaded && go.adapter.staff.ImageLoaded ){
			imageLoaded = true;
			Texture2D tex2 = new Texture2D(64,64,MGUI.TextureFormat,false,false);
			// LoadImage replaces the 64x64 size given above with the size of the decoded data.
			tex2.LoadImage(go.adapter.staff.ImageData);
			img.mainTexture = tex2;
			imgLastUpdate = go.adapter.staff.LastImageUpdate;
		}else if(!go.adapter.staff.ImageLoaded){
			img.mainTexture = defaultImg;
		}
	}
}
