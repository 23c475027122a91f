/*
 * Keeps the ticket count entered in a create form; ClearForm sets it back to null, the same as
 * SetCount(null).
 */
namespace Wallet.UI.App.Models.Tickets;

public sealed class TicketCreateFormModel
{
    #region Public and private properties

    public ushort? Count { get; private set; }

    #endregion

    #region CTOR

    #endregion

    #region Public and private methods

    public void SetCount(ushort? count) => Count = count;

    public void ClearForm()
    {
        Count = null;
    }

    #endregion
}
