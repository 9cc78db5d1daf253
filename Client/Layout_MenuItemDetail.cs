/*
 * Fills the menu item detail view with the item's image, name and price. When there is no item, it
 * falls back to the default image and "..." labels.
 */
using Coffee.Data;
using UnityEngine;

[System.Serializable]
public class Layout_MenuItemDetail : Layout {
   internal GO_MenuItemDetail go;
   private Texture2D loadedImg;
   public Texture2D defaultImg;
   public UITexture imgItem;
   public UILabel lbName, lbDetail;

   protected override void OnDoLayout() {
      if (this.go.adapter.menuItem != null) {
         if (this.go.adapter.menuItem.ImageLoaded) {
            // One 64x64 texture is created once and reused. LoadImage resizes it to the image
            // data, and the default image is shown when loading fails.
            if (this.loadedImg == null)
               this.loadedImg = new Texture2D(64, 64, MGUI.TextureFormat, false, false);
            Texture2D imageData = this.loadedImg;
            this.imgItem.mainTexture = imageData.LoadImage(this.go.adapter.menuItem.ImageData) ? imageData : this.defaultImg;
         } else
            this.imgItem.mainTexture = this.defaultImg;
         this.lbName.text = this.go.adapter.menuItem.Name;
         this.lbName.text += "\n [999999][sub]" + (string)this.go.adapter.menuItem.Price;
         this.lbDetail.text = "...";
      } else {
         this.imgItem.mainTexture = this.defaultImg;
         this.lbName.text = this.lbDetail.text = "...";
      }
   }
}
