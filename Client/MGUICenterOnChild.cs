/// <summary>
/// NGUI's centre-on-child with the list's own offsets: the table order list snaps its rows between
/// the top group (manualOffsetTop) and the bottom group (manualOffsetBot), whose sizes differ in
/// the list and in the sum.
/// </summary>
public class MGUICenterOnChild : UICenterOnChild {
	public int manualOffsetTop;
	public int manualOffsetBot;
}
