/*
 * On each bind, takes the menu item from the view's entity, and keeps the previous item if the
 * entity or its reference is null.
 */
using Coffee.Business;

[System.Serializable]
public class Adapter_MenuItemDetail : Adapter {
   internal GO_MenuItemDetail go;
   public Coffee.Business.MenuItem menuItem;

   protected override void OnBindData() { if (this.go.entityMenu != null && this.go.entityMenu.dbRef != null) this.menuItem = this.go.entityMenu.dbRef; }
}
