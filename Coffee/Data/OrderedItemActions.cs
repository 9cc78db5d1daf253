/*
 * Codes for actions on a single ordered item, 0x00 to 0x07, plus alias names.
 */
namespace Coffee.Data
{
    public enum OrderedItemActions
    {
        Create = 0x00,
        Cancel = 0x01,
        Move = 0x02,
        UpdateFees = 0x03,
        UpdateNotes = 0x04,
        AddStates = 0x05,
        Finish = 0x06,
        UpdateScale = 0x07,
        // Other names used for the declared actions.
        Add = Create,
        Cancelation = Cancel,
        Cancelled = Cancel,
        UpdateFee = UpdateFees,
        ChangePrice = UpdateFees,
        ChangeNotes = UpdateNotes,
        SetNotes = UpdateNotes,
        Cashiered = Finish,
    }
}
