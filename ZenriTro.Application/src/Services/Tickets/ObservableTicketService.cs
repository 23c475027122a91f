/*
 * Keeps a TicketListDto in step with an account's XRPL tickets, turning each ticket sequence
 * number into a T with the given mapper. RequestDataAsync loads the account's current ticket
 * objects. Handlers hooked to the client's AccountNotifier add tickets on create and remove them
 * on remove. Subscription starts in the constructor and ends only in Dispose, so an instance keeps
 * receiving events until it is disposed.
 */
using ZenriTro.Application.Dtos.Tickets;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Wallet.Ex.XRPL.Models.Transactions;

namespace ZenriTro.Application.Services.Tickets;

public class ObservableTicketService<T> : IObservableTicketService, IDisposable
{
    private readonly Xrpl.IXrplClientService _xrplClient;
    private readonly ILogger<ObservableTicketService<T>> _logger;
    private readonly string _account;
    private Func<uint, T> _mapper;
    private TicketListDto<T> _model;

    public ObservableTicketService(IServiceProvider sp, string account, TicketListDto<T> model, Func<uint, T> mapper)
    {
        _xrplClient = sp.GetRequiredService<Xrpl.IXrplClientService>();
        _logger = sp.GetRequiredService<ILogger<ObservableTicketService<T>>>();
        // All three arguments are required, and the client and logger come from the service
        // provider, which throws if either is unregistered.
        _account = account ?? throw new ArgumentNullException("account is required");
        _model = model ?? throw new ArgumentNullException("model is required");
        _mapper = mapper ?? throw new ArgumentNullException("mapper is required");

        Subscribe();
    }

    public async Task RequestDataAsync()
    {
        _logger.LogDebug("Requst tickets for account: " + _account);
        // Each ticket object is cast to LOTicket, and only its TicketSequence is passed to the
        // mapper.
        var inputTickets = (await _xrplClient.AllAccountObjects(_account, global::Wallet.Ex.XRPL.Models.XrplObjectType.Ticket.ToString(), false))
            .Select(v => v as global::Wallet.Ex.XRPL.Models.Ledger.LOTicket)
            .Select(entry => _mapper(entry.TicketSequence));
        await _model.AddRange(inputTickets, string.Empty);
    }

    private void Subscribe()
    {
        _logger.LogTrace("Subscribe to network events. Account: " + _account);
        _xrplClient.AccountNotifier.OnTicketCreate += this.OnTicketCreate;
        _xrplClient.AccountNotifier.OnTicketRemove += this.OnTicketRemove;
    }

    private void Unsubscribe()
    {
        _logger.LogTrace("Unsubscribe from network events. Account: " + _account);
        _xrplClient.AccountNotifier.OnTicketCreate -= this.OnTicketCreate;
        _xrplClient.AccountNotifier.OnTicketRemove -= this.OnTicketRemove;
    }

    private async Task OnTicketRemove(uint ticket)
    {
        _logger.LogDebug("Recieve remove ticket for account: " + _account);
        await _model.RemoveTicket(_mapper(ticket));
    }

    private async Task OnTicketCreate(TicketCreateResponse response)
    {
        _logger.LogDebug("Recieve tickets for account: " + _account);
        // A TicketCreate response's tickets are numbered from the sequence after its own, so
        // Sequence 10 with TicketCount 3 yields 11, 12 and 13. Sequence must have a value, because
        // .Value throws otherwise.
        var seq = response.Sequence.Value;
        var count = response.TicketCount;
        var start = seq + 1;
        List<T> newTickets = new List<T>();
        while(count > 0)
        {
            count--;
            newTickets.Add(_mapper(start++));
        }

        await _model.AddRange(newTickets, string.Empty);
    }

    public void Dispose()
    {
        this.Unsubscribe();
    }
}
