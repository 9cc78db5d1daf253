/*
 * Codes for the actions taken on an order, from 0x00 to 0x0F, followed by alias names that reuse
 * those codes.
 */
namespace Coffee.Data
{
    public enum OrderActions
    {
        // Item related
        AddItems = 0x00,
        RemoveItems = 0x01,

        // General operation.
        Create = 0x02,
        UpdateFees = 0x03,
        UpdateNotes = 0x04,

        Move = 0x05,
        Merge = 0x06,
        Split = 0x07,

        // Finishing related.
        Cancel = 0x08,
        Finish = 0x09,

        ChangeValue = 0x0A,

        ChangeStates = 0x0B,
        Bill = 0x0C,
        Unbill = 0x0D,
        Printed = 0x0E,
        PrintMoveRequest = 0x0F,
        // Other names used for the declared actions.
        Add = AddItems,
        AddItem = AddItems,
        ChangeItems = AddItems,
        UpdatedItemCount = RemoveItems,
        ExtraFeeUpdated = UpdateFees,
        NoteUpdated = UpdateNotes,
        Clear = Merge,
        BulkItemMove = Split,
        Close = Cancel,
        Checkout = Finish,
        UpdateFinancialInformation = ChangeValue,
        UpdateOrderedItem = ChangeValue,
        StateChanged = ChangeStates,
    }
}
