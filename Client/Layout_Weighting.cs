/*
 * Shows the weighing item's name and price and the computed price. Outside manual mode it also
 * shows the weight with a " kg" suffix. Nothing is drawn until a price has been computed.
 */
using Coffee.Business;
using Coffee.Data;
using UnityEngine;

[System.Serializable]
public class Layout_Weighting : Layout {
   internal GO_Weighting go;
   public KBBox kbBox_Weighting;
   public UILabel lb_Title, lb_Detail;
   public GameObject butt_Done;

   protected override void OnInitLayout() { this.butt_Done.SetActive(false); }

   protected override void OnDoLayout() {
      if (this.go.curPrice == null) return;
      this.lb_Title.text = GO_Weighting.WeightingItem.Name + "\n" + (string)GO_Weighting.WeightingItem.Price;
      if (!this.go.manualWeight)
         this.kbBox_Weighting.lb.text = this.kbBox_Weighting.valNote = this.go.curWeight + " kg";
      this.lb_Detail.text = this.go.curPrice.ToString();
   }
}
