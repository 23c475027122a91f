namespace ZenriTro.Application.Services.Tickets
{
    /// <summary>
    /// Requests ticket data; dispose to release the service.
    /// </summary>
    public interface IObservableTicketService : IDisposable
    {
        Task RequestDataAsync();
    }
}
