/*
 * Backs a tickets view: a list of uint ticket values whose attached callback calls the inherited
 * ModelChanged, plus a form for creating tickets.
 */
using ZenriTro.Application.Dtos.Tickets;

namespace Wallet.UI.App.Models.Tickets;

public sealed class TicketAllModel : BaseModel
{
    #region Public and private properties

    public TicketListDto<uint> Tickets { get; private set; }

    public TicketCreateFormModel CreateForm { get; private set; }

    #endregion

    #region CTOR

    public TicketAllModel()
    {
        Tickets = new TicketListDto<uint>();
        CreateForm = new();

        Tickets.Attach(async x => ModelChanged());
    }

    #endregion

    #region Public and private methods

    #endregion
}
