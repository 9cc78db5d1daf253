/// <summary>
/// Public BindData, ReFreshData and ReSet each call a matching protected virtual hook, which does
/// nothing unless a subclass overrides it.
/// </summary>
public abstract class Adapter
{
    internal GraphicalObject GO;
    public string Name = string.Empty;

    protected virtual void OnBindData() { }
    public void BindData() { OnBindData(); }
    protected virtual void OnReFreshData() { }
    public void ReFreshData() { OnReFreshData(); }
    protected virtual void OnReSet() { }
    public void ReSet() { OnReSet(); }
}
