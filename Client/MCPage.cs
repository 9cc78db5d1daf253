/*
 * Lays out a pool of entity views as a horizontally paged grid and animates flipping between
 * pages. OnInit sizes the grid from the available widget area and the entity's minimum size. It
 * then places three page blocks (previous, current, next) side by side under gridParent, and only
 * these three blocks are ever used, recycled as the user pages. MoveNextPage, MovePrevPage and the
 * drag handlers only change targetParentPos. LateUpdate moves gridParent toward it each frame and
 * calls RePositionEntInPages at each page boundary, which moves the block left behind to the far
 * side and rebinds it to the next slice of CurrentRefsGroup.
 */
using System;
using UnityEngine;

public abstract class MCPage<T> : MCView<T> {
	// -------------UNITY INSPECTOR FIELD------------
	/// <summary>
	/// The camera whose background color is set when the page is shown.
	/// </summary>
	public Camera BGCam;
	/// <summary>
	/// The color of background.
	/// </summary>
	public Color BgColor;
	
	public UIRoot		uiRoot;
	public PageIndicator		pageIndicator;
	public UIPlayAnimation		playAnim;
	public Animation 	pageAnim;
	public Transform	gridParent;
	public GameObject   buttOpenListGroup;
	public KBSearch		kbSearch;
	public UIWidget		whl;
	public int			padTop;
	public int			padBot;
	public int			padRight;
	/// <summary>
	/// Usable grid width, first taken from whl and possibly narrowed by OnOnPreInit; the distance
	/// between pages (the stride) is always wide + entSize.x / 3.
	/// </summary>
	public int			wide;
	/// <summary>
	/// Set by the subclass when binding; the page buttons, the indicator and the cannot-move
	/// animation depend on it.
	/// </summary>
	public int			pagesCount;
	public int			curPage;
	public Vector2		entSize;
	public int			visibleEntCount;
	/// <summary>
	/// Index into CurrentRefsGroup of the first item on the current page; it moves by ItemsInAPage
	/// on each block rotation.
	/// </summary>
	public int			firstVisibleDBRef;
	/// <summary>
	/// The items currently shown in the pages.
	/// </summary>
	public T[] 			CurrentRefsGroup = null;

	/// <summary>
	/// Indices into Entities of the first entity of each of the three blocks, each block
	/// ItemsInAPage long. Paging rotates these three values instead of moving data between
	/// entities.
	/// </summary>
	public int			firstObjCurPage;
	public int			firstObjPrevPage;
	public int			firstObjNextPage;
	public GameObject	buttPageNext;
	public GameObject	buttPagePrev;
	/// <summary>
	/// While true, LateUpdate does nothing, so a drag can move the grid freely.
	/// </summary>
	bool				lockMove;
	/// <summary>
	/// Grid displacement from lastParentPos recorded when a drag lock is released; LateUpdate adds
	/// it when measuring how far is left to go.
	/// </summary>
	float				draggAdd;

	public int			moveDirection = 0;
	/// <summary>
	/// lastParentPos is the resting x of the page last reached and targetParentPos is where
	/// LateUpdate is heading; they differ exactly while a flip is in progress.
	/// </summary>
	public float		lastParentPos;
	public float		targetParentPos;
	public bool			needReposition = false;
	/// <summary>
	/// Page flips requested whose block rotation has not run yet.
	/// </summary>
	int					steps;
	public bool			needResizeAfterResolution = false;

	// -------------OVERRIDE PART------------
	protected abstract void OnOnInit();
	protected abstract void OnOnShow();
	protected abstract void OnOnHide();
	protected abstract void OnOnDoneTransition();
	protected abstract void OnOnBindData();
	protected abstract void OnOnReArrange();
	protected abstract void OnOnShowData();
	protected abstract void OnRePositionEntInPages();

	
	// -------------STATIC------------
	/// <summary>
	/// The default flip speed.
	/// </summary>
	public float FlipSpeed = 20f;
	/// <summary>
	/// The first phase time.
	/// </summary>
	public float smoothTimeA = 0.2f;
	/// <summary>
	/// The second phase time.
	/// </summary>
	public float smoothTimeB = 0.1f;
	/// <summary>
	/// The number of columns.
	/// </summary>
	public int col = 4;
	/// <summary>
	/// The number of rows.
	/// </summary>
	public int row = 6;
	/// <summary>
	/// Fraction of the width and height used for the first column and row estimate.
	/// </summary>
	private float FillX = 0.85f;
	private float FillY = 0.8f;
	
	
	// -------------PROPERTIES------------
	/// <summary>
	/// Gets the items in a page.
	/// </summary>
	/// <value>The items in a page.</value>
	public int ItemsInAPage {
		get{
			return col * row;
		}
	}
			
		
	
	// -------------UNITY STATIC------------			
	protected virtual void OnOnPreInit () {}
	protected override void OnInit ()
	{
		// OnOnPreInit may narrow wide before the grid is sized from it.
		wide = whl.width;
		OnOnPreInit ();

		// Minimum entity size is scaled by dots per centimetre (dpi / 2.54, adjusted by the root's
		// pixel scale), or by 80 when no dpi is reported.
		Vector2 min = EntityPrefab.GetComponent<MCEntity<T>>().minSize * (MGUI.dpi > 0 ? MGUI.dpi * uiRoot.pixelSizeAdjustment / 2.54f : 80f);
		float wWide = wide;
		float wHigh = whl.height - padTop - padBot;

		// Example: wide 1000 and min.x 150 give round(0.85 * 1000 / 150) = round(5.67) = 6
		// columns; 6 * 150 = 900 fits, so the loop below keeps 6. The loops only shrink and stop
		// at 1.
		col = Math.Max(1, (int) Mathf.Round (FillX * wWide / min.x));
		row = Math.Max(1, (int) Mathf.Round (FillY * wHigh / min.y));
		
		while(col > 1 && col * min.x > wWide)
			col--;
		while(row > 1 && row * min.y > wHigh)
			row--;
		
		entSize = new Vector2((float)wide/(float)col, (float)(whl.height -padBot-padBot)/(float)row);
		// Three pages' worth, one for each block.
		visibleEntCount = ItemsInAPage * 3;
		
		// The prefab is resized first so new clones get the size; entities already in the pool are
		// resized only when needResizeAfterResolution is set.
		EntityPrefab.GetComponent<MCEntity<T>>().ReSize(entSize);
		while (Entities.Count < visibleEntCount) {			
			GameObject go = NGUITools.AddChild (EntityParent.gameObject, EntityPrefab);
			Entities.Add (go.GetComponent<MCEntity<T>> ());
		}
		for(int i = visibleEntCount; i < Entities.Count;i++)
			Entities[i].gameObject.SetActive(false);
		
		if(needResizeAfterResolution) {
			for(int i = 0; i < Entities.Count;i++)
				Entities[i].ReSize(entSize);

			needResizeAfterResolution = false;
		}
		needResizeAfterResolution = false;
			
		// Block offsets: previous at 0, current at ItemsInAPage, next at twice that.
		curPage = 0;
		firstObjPrevPage = 0;
		firstObjCurPage = row * col;
		firstObjNextPage = 2 * (firstObjCurPage);
		gridParent.localPosition = new Vector3(0f, -padTop, 0f);
		
		lastParentPos = targetParentPos = 0;
		// p starts at -1, so the first block sits one stride left of the origin, the second at the
		// origin and the third one stride right. With 4 columns and at least 2 rows, entity 5
		// lands at column 1, row 1 of the previous block.
		int r = 0, c = 0, p = -1;
		BindData ();
		for(int i = 0; i < visibleEntCount; i++) {
			MT.VecPos2 (Entities [i].transform, c * entSize.x + p * (wide + entSize.x / 3), r * entSize.y * -1);
			if(c < col - 1) {
				c++;
			} else {
				c = 0;
				r++;				
			}
			if(r > row - 1) {
				r = 0;
				p++;
			}
		}
		firstVisibleDBRef = 0;
		
		EntityParent.gameObject.SetActive(false);
		OnOnInit ();
	}
	
	protected override void OnShow ()
	{
		// Without an animation the grid is shown and DoneTransition runs at once, which moves the
		// state to Shown and binds data.
		if (playAnim != null) {
			playAnim.Play(true, false);
			OnOnShow();
		} else {
			gridParent.gameObject.SetActive (true);
			OnOnShow();
			DoneTransition ();
		}
		BGCam.backgroundColor = BgColor;
	}
	
	protected override void OnHide ()
	{
		if (playAnim != null) {
			playAnim.Play(false, false);
			OnOnHide();
		} else {
			gridParent.gameObject.SetActive (false);
			OnOnHide();
			DoneTransition ();
		}
		buttOpenListGroup.SetActive (false);
		pageIndicator.gameObject.SetActive (false);
	}
	
	protected override void OnDoneTransition ()
	{
		OnOnDoneTransition();
	}
	
	protected override void OnBindData ()
	{OnOnBindData ();}
	
	protected override void OnReArrange ()
	{
		OnOnReArrange();		
	}

	protected override void OnShowData()
	{
		loadingIndicator.SetActive (false);
		OnOnShowData ();
		// Page buttons and the indicator appear only when there is more than one page.
		bool showSwitch = pagesCount > 1;
		buttPageNext.SetActive (showSwitch);
		buttPagePrev.SetActive (showSwitch);
		pageIndicator.gameObject.SetActive (pagesCount > 1);
		pageIndicator.Cur = curPage;
	}

	// -------------PUBLIC FUNCTIONS------------
	public void MoveNextPage ()
	{
		// Accepted only while Shown. A flip can stack onto one already running in the same
		// direction, each adding one to steps. A request past the last page or against the current
		// motion is ignored, and the cannot-move animation plays only when nothing is moving.
		if (vState != ViewState.Shown)
			return;

		if (pagesCount < 2) {
			moveDirection = 0;			
			pageAnim.PlayQueued("PageCannotMoveNext", QueueMode.PlayNow);
		} else if (curPage < pagesCount - 1 && (!moving || moveDirection == 1)) {
			curPage++;
			// Example: wide 1000 and entSize.x 150 give a stride of 1050, so page 2 rests at x =
			// -2100.
			targetParentPos = -curPage * (wide + entSize.x / 3);
			steps++;
			moveDirection = 1;
			needReposition = true;
			pageIndicator.Cur = curPage;
		} else if (!moving) {
			moveDirection = 0;
			pageAnim.PlayQueued("PageCannotMoveNext", QueueMode.PlayNow);
		}
	}
	
	public void MovePrevPage ()
	{
		if (vState != ViewState.Shown)
			return;
		
		if (pagesCount < 2) {
			moveDirection = 0;
			pageAnim.PlayQueued("PageCannotMoveNext", QueueMode.PlayNow);
		} else if (curPage > 0 && (!moving || moveDirection == -1)) {
			curPage--;
			targetParentPos = -curPage * (wide + entSize.x / 3);
			steps++;		
			moveDirection = -1;
			needReposition = true;
			pageIndicator.Cur = curPage;
		} else if (!moving) {
			moveDirection = 0;
			pageAnim.PlayQueued("PageCannotMovePrev", QueueMode.PlayNow);
		}
	}

	/// <summary>
	/// True when the grid was dragged off its page but no page change is pending, so LateUpdate is
	/// pulling it back.
	/// </summary>
	public bool isGoBack {
		get {			
			return (targetParentPos == lastParentPos && targetParentPos != gridParent.localPosition.x);
		}
	}

	public bool moving {
		get {
			return targetParentPos != lastParentPos;
		}
	}

	public bool LockMove {
		get {
			return lockMove;
		}
		set {
			// Locking is refused mid-flip. Unlocking at rest stores how far the drag moved the
			// grid, and locking clears it.
			if(moving && value) return;
			if(!moving)
				draggAdd =  value ? 0 : gridParent.localPosition.x - lastParentPos;
			lockMove = value;
		}
	}


	// -------------OTHER FUNCTION------------
	public void ResetDisplay() {
		// Returns to page 0 with no motion pending and the same block layout as OnInit, then
		// rebinds; used after CurrentRefsGroup is replaced.
		steps = 0;
		needReposition = false;
		lastParentPos = targetParentPos = 0f;
		draggAdd = 0f;
		moveDirection = 0;
		MT.VecPos (gridParent.transform, 1, 0f);

		curPage = 0;
		firstObjPrevPage = 0;
		firstObjCurPage = row * col;
		firstObjNextPage = 2 * (firstObjCurPage);
		pageIndicator.Cur = 0;
		int r = 0, c = 0, p = -1;
		for(int i = 0; i < visibleEntCount; i++) {
			MT.VecPos2 (Entities [i].transform, c * entSize.x + p * (wide + entSize.x / 3), r * entSize.y * -1);
			if(c < col - 1) {
				c++;
			} else {
				c = 0;
				r++;
			}
			if(r > row - 1) {
				r = 0;
				p++;
			}
		}
		firstVisibleDBRef = 0;
		lockMove = false;
		BindData ();
	}
	
	
	public void LateUpdate ()
	{
		if(LockMove)
			return;

		if(gridParent.localPosition.x != targetParentPos) {
			float unScaledDistance = gridParent.localPosition.x - targetParentPos;

			// page includes the drag offset so the distance is measured from the resting page;
			// dMoved is the raw distance left.
			float page = Mathf.Abs(unScaledDistance + draggAdd);
			float dMoved = Mathf.Abs(unScaledDistance);

			float jump = whl.width + entSize.x / 3;
			float jumpPoint = Mathf.Ceil(page / (whl.width + entSize.x / 3)) * (whl.width + entSize.x / 3);
			float s = jump * 2;
			float lastMove = jump * 0.5f;			
			float direction = (unScaledDistance > 0 ? 1 : unScaledDistance < 0 ? -1 : 0);

			// Speed in units per second follows a parabola over each stride: 2.5 strides per
			// second at the middle (fraction 0.5) and 0.5 at either end. The step below is clamped
			// so the grid never passes the target.
			float vel = (s + lastMove - (s * (Mathf.Pow((dMoved % jump) / jump - 0.5f,2) / (0.25f))));
			if(unScaledDistance > 0) {
				vel = gridParent.localPosition.x - vel * Time.deltaTime;
				if(vel < targetParentPos)
					vel = targetParentPos;
			} else {				
				vel = gridParent.localPosition.x + vel * Time.deltaTime;				
				if(vel > targetParentPos)
					vel = targetParentPos;
			}
			MT.VecPos(gridParent, 1, vel);

			// jumpPoint rounds the remaining distance up to whole strides. Example with stride
			// 1050 and width 1000, steps 2: with 2100 left, 2100 / 1000 = 2.1 is not below 2; with
			// 945 left, jumpPoint is 1050, 1.05 < 2, so one rotation runs and steps becomes 1.
			if(moving && jumpPoint / whl.width < steps) {
				steps--;
				RePositionEntInPages(direction);
				needReposition = (steps > 0);
			}

			if(vel != targetParentPos)
				return;
			
			// On arrival any owed rotation runs, then lastParentPos takes the target, which ends
			// moving.
			if(needReposition) {				
				RePositionEntInPages(direction);
			}

			draggAdd = 0f;
			steps = 0;
			lastParentPos = targetParentPos;
		}
	}

	/// <summary>
	/// Direction 1 (grid moved left toward a later page) moves the previous block three strides
	/// right so it becomes the new next block, rotates the offsets, and binds it to the page after
	/// the current one, with default(T) past the end. Direction -1 mirrors this toward earlier
	/// pages.
	/// </summary>
	public void RePositionEntInPages(float moveDirection) {
		if(!needReposition) return;

		needReposition = false;
		if(moveDirection != 0) { // not be called where dragg back to current page
			int c = 0;
			if(moveDirection == 1) {
				c = this.firstObjPrevPage + ItemsInAPage;
				for(int i = firstObjPrevPage; i < c; i++)
					MT.VecAdd(Entities[i].transform, 1, 3 * (wide + entSize.x / 3));

				int t = this.firstObjPrevPage;
				this.firstObjPrevPage = this.firstObjCurPage;
				this.firstObjCurPage = this.firstObjNextPage;
				this.firstObjNextPage = t;
				firstVisibleDBRef += ItemsInAPage;

				int i3 = firstVisibleDBRef + ItemsInAPage;				
				for (int i = this.firstObjNextPage; i < this.firstObjNextPage + ItemsInAPage; i++) {
					if (i3 < CurrentRefsGroup.Length) {
						Entities [i].BindDBRef (CurrentRefsGroup [i3]);
						Entities [i].LoadIMG (true);
					} else {
						Entities [i].BindDBRef (default(T));
					}
					i3++;
				}
			} else {
				c = this.firstObjNextPage + ItemsInAPage;

				for(int i = firstObjNextPage; i < c; i++)
					MT.VecAdd(Entities[i].transform, 1, -3 * (wide + entSize.x / 3));

				int t = this.firstObjCurPage;
				this.firstObjCurPage = this.firstObjPrevPage;
				this.firstObjPrevPage = this.firstObjNextPage;
				this.firstObjNextPage = t;
				firstVisibleDBRef -= ItemsInAPage;

				// On the first page itemIndex is negative and the recycled previous block keeps
				// its old bindings.
				int itemIndex = firstVisibleDBRef - ItemsInAPage;				
				if(itemIndex > -1) {
					for (int i = this.firstObjPrevPage; i < this.firstObjPrevPage + ItemsInAPage; i++) {
						if (itemIndex >= 0) {
							Entities [i].BindDBRef (CurrentRefsGroup [itemIndex]);
							Entities [i].LoadIMG (true);
						} else {
							Entities [i].BindDBRef (default(T));
						}
						itemIndex++;
					}
				}
			}
            // Runs only after a real rotation.
            OnRePositionEntInPages();
		}
	}
	
	public void ResolutionChanged()
	{
		// The flag makes the rerun OnInit resize pooled entities; forcing UnInitialized lets Init
		// run again, and the view is shown again only if it was shown before.
		needResizeAfterResolution = true;
		bool wasShown = vState == ViewState.Shown;
		vState = ViewState.UnInitialized;
		Init ();
		ResetDisplay ();
		if (wasShown)
			Show ();
	}

	// -------------DRAG FUNC------------
	public void OnDraggedByEntity(Vector2 delta) {
		if(moving) return;

		// Drags are ignored during a flip and scaled by the root's pixel adjustment; one that
		// would put the grid a full width or more from rest is dropped.
		float current = gridParent.localPosition.x + delta.x * uiRoot.pixelSizeAdjustment;
		if(current >= lastParentPos + wide || current + wide <= lastParentPos) return;
		if(delta.x < 0) { // left
			// Left drags are refused only on the last page at or left of rest; right drags mirror
			// this on the first page, so at an edge the grid can only move back toward rest.
			if(curPage < pagesCount - 1 || current > lastParentPos) {
				MT.VecAdd(gridParent, 1, delta.x * uiRoot.pixelSizeAdjustment);				
			}
		} else if(delta.x > 0) { // right
			if(curPage > 0 || current < lastParentPos) {
				MT.VecAdd(gridParent, 1, delta.x * uiRoot.pixelSizeAdjustment);
			}
		}
	}

	public void CheckDraggedPos() {
		if(moving) return;
		float unScaledDistance = gridParent.localPosition.x - targetParentPos;

		// Past half a width the drag becomes a flip; wide / 2 is integer division, so 1000 gives
		// 500. A grid right of the target means the previous page. Shorter drags keep the target,
		// so LateUpdate pulls the grid back.
		if(Mathf.Abs(unScaledDistance) > wide / 2) {
			if(unScaledDistance > 0)
				MovePrevPage();
			else
				MoveNextPage();
		}

	}
}
