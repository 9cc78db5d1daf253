/*
 * Prepares the fee, discount and note that the order editor edits. The buffers are filled from the
 * current order only when they are null or empty, or with a zero fee when there is no order. Fresh
 * edit copies are then cloned from the buffers on every bind, so abandoned edits never reach the
 * buffers.
 */
using Coffee.Data;

[System.Serializable]
public class Adapter_EditorOrder : Adapter {
   internal GO_EditorOrder go;
   public AppliedFee editFee, editDisc, bufFee, bufDisc;
   public string editNote, bufNote;

   protected override void OnBindData() {
      if (this.bufFee == null) this.bufFee = (MGUI.CurOrder != null && MGUI.CurOrder.ExtraFee != null) ? MGUI.CurOrder.ExtraFee.Clone() : AppliedFee.Create(0);
      if (this.bufDisc == null) this.bufDisc = (MGUI.CurOrder != null && MGUI.CurOrder.Discount != null) ? MGUI.CurOrder.Discount.Clone() : AppliedFee.Create(0);
      if (MGUI.CurOrder != null && string.IsNullOrEmpty(this.bufNote)) this.bufNote = MGUI.CurOrder.NoteText;
      this.editFee = this.bufFee.Clone();
      this.editDisc = this.bufDisc.Clone();
      this.editNote = this.bufNote;
   }
}
