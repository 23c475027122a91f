/*
 * Creates observable ticket, trustline and offer services on request. Each call builds a new
 * service instance and hands it the activator's service provider along with the caller's account,
 * list model and, where needed, mapper and cancellation token. The activator keeps no state beyond
 * that provider.
 */
using ZenriTro.Application.Dtos.Offers;
using ZenriTro.Application.Dtos.Tickets;
using ZenriTro.Application.Dtos.Trustline;
using ZenriTro.Application.Services.Offers;
using ZenriTro.Application.Services.Tickets;
using ZenriTro.Application.Services.Trustlines;

namespace ZenriTro.Application.Services;

public class ServiceActivator
{
    private readonly IServiceProvider _serviceProvider;

    public ServiceActivator(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public IObservableTicketService GetTicketService(string account, TicketListDto<uint> model)
    {
        // The ticket element type is fixed to uint, and the delegate passed simply returns its
        // argument unchanged.
        return new ObservableTicketService<uint>(_serviceProvider, account, model, c => c);
    }

    /// <summary>
    /// T must be a reference type with a parameterless constructor; includeXrp, mapper and
    /// cancellationToken are passed to the new service as given.
    /// </summary>
    public IObservableTrustlineService GetTrustlineService<T>(
        string account,
        bool includeXrp,
        TrustlineListDto<T> model,
        Action<T, TrustlineItemDto> mapper,
        CancellationToken cancellationToken = default)
        where T : class, new()
    {
        return new ObservableTrustlineService<T>(
            _serviceProvider, 
            account, 
            includeXrp, 
            model, 
            mapper, 
            cancellationToken);
    }

    /// <summary>
    /// Follows the same pattern as GetTrustlineService, adding issuer and currency, which are
    /// forwarded unchanged.
    /// </summary>
    public IObservableOfferServiceV2 GetOfferService<T>(string account,
        string issuer,
        string currency,
        OfferListDto<T> model, 
        Action<T, OfferDetailsDto> mapper, 
        CancellationToken cancellationToken = default)
        where T : class, new()
    {
        return new ObservableOfferServiceV2<T>(
            _serviceProvider,
            account,
            issuer,
            currency,
            model, 
            mapper, 
            cancellationToken);
    }
}
