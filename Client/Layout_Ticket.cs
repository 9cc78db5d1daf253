/*
 * Lays out a ticket from the top down: padding, then prefix objects, then item cells, each laid
 * out before it is measured. When the running height passes MGUI.whl.height, the ticket flows into
 * a new column 300 units to the right and gets a cloned background for that column. posEnd records
 * where the next ticket should start.
 */
using UnityEngine;
using System.Collections.Generic;

public class Layout_Ticket : Layout{
	public int padItem;
	public GameObject itemPrefab;
	public List<GraphicalObject> go_Items = new List<GraphicalObject>();
	public Transform[] PrefixObjs;
	public List<UISprite> bgs = new List<UISprite>();

	public Vector2 posStart;
	public Vector2 posEnd;

	protected virtual void OnOnInitLayout(){}
   	protected override void OnInitLayout(){
		itemPrefab.SetActive(false);
	}
	
	protected virtual void OnOnDoLayout(){}
	protected override void OnDoLayout(){
		OnOnDoLayout();

	}
	protected virtual void OnCreateCellObjects(){}
	public void CreateCellObjects(){
		for(int i = 0; i < go_Items.Count; i++){
			go_Items[i].Destruct();
		}
		go_Items.Clear();
		OnCreateCellObjects();
	}

	protected virtual void OnReArrange(){}
	public void ReArrange(){

		// The ticket is placed at posStart first; items are positioned relative to it.
		MT.VecPos2(GO.transform, posStart.x, posStart.y);
		float height = 0f;
		Vector2 pos = Vector2.zero;
		pos.y -= padItem;// space from top of bg/ticket/bar
		height += padItem;

		for(int i = 0; i < PrefixObjs.Length; i++){
			MT.VecPos(PrefixObjs[i], 2, pos.y);
			var size = NGUIMath.CalculateRelativeWidgetBounds(PrefixObjs[i]).size.y + padItem;
			pos.y -= size;// space from top of bg/ticket/bar
			height += size;
		}

		for(int i = 0; i < go_Items.Count; i++){	
			MT.VecPos2(go_Items[i].transform, pos.x, pos.y);
			var layout = (LayoutCell)go_Items[i].Layout;
			// DoLayout runs before Size.y is read, so the height added reflects the current
			// content.
			layout.DoLayout();
			height += layout.Size.y + padItem;

			if(ExceedHeightLimit(posStart.y - height) ){
				// If the first item already overflows, the whole ticket moves to the top of the
				// next column.
				if(i == 0){
					posStart.x += 300;
					posStart.y = 0;
					MT.VecPos2(GO.transform, posStart.x, posStart.y);
				}else{
					float oldY = GO.transform.localPosition.y;
					pos.x += 300;
					// Offsetting by the negated ticket y places the item at y 0 in the parent,
					// which is the top of the new column.
					pos.y = oldY * -1;
					posStart.x += 300;
					posStart.y = 0;
					// The new column's height starts with just this item.
					height = layout.Size.y;
					MT.VecPos2(go_Items[i].transform, pos.x, pos.y);
					// The previous column's background is stretched past the full height, then
					// cloned for the new column 30 units above the item.
					bgs[bgs.Count-1].height = MGUI.whl.height + 200;
					UISprite bg2 = NGUITools.AddChild(GO.gameObject, bgs[bgs.Count-1].gameObject).GetComponent<UISprite>();
					MT.VecPos2(bg2.transform, pos.x, pos.y + 30);// last bg height
					bgs.Add(bg2);
				}
			}
			
			pos.y -= layout.Size.y + padItem; // space to next layout
		}
		pos.y -= padItem;
		height += padItem;
		posEnd = posStart;
		posEnd.y = posStart.y - height;
		// With more than one column, the last background gets 35 extra to cover the y offset of
		// the cloned background.
		bgs[bgs.Count-1].height = bgs.Count > 1 ? (int)height +35 : (int)height;// last bg height 35 = last bg y-delta
		OnReArrange();
	}

	private bool ExceedHeightLimit( float valueY ){
		// Example: with MGUI.whl.height 720, a y of -731 exceeds the limit and -730 does not.
		return Mathf.Abs( valueY ) > MGUI.whl.height + 10;
	}

	protected virtual void OnOnReSet(){}
	protected override void OnReSet(){
		for(int i = 0; i < go_Items.Count; i++){
			Object.Destroy(go_Items[i].gameObject);
		}
		go_Items.Clear();
		OnOnReSet();
	}
}
