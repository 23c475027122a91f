/*
 * Starts receiving offer data asynchronously; being IDisposable, it must be disposed by its owner.
 */
namespace ZenriTro.Application.Services.Offers
{
    public interface IObservableOfferServiceV2 : IDisposable
    {
        Task BeginReceiveDataAsync();
    }
}
