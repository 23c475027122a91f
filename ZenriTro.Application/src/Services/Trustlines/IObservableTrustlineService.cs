/*
 * Starts receiving trust line data asynchronously; being IDisposable, it must be disposed by its
 * owner.
 */
namespace ZenriTro.Application.Services.Trustlines
{
    public interface IObservableTrustlineService : IDisposable
    {
        Task BeginReceiveDataAsync();
    }
}
