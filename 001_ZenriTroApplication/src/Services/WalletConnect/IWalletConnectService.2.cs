using ZenriTro.Application.Dtos.WalletConnect;
using Reown.Core.Models.MessageHandler;
using Reown.Sign.Models;

namespace ZenriTro.Application.Services.WalletConnect
{
    /// <summary>
    /// Pairing, session approval and signing replies for apps connected through Reown.
    /// </summary>
    public interface IWalletConnectService
    {
        Task InitializeAsync();
        /// <summary>
        /// Pairs using a connection uri received from the external app.
        /// </summary>
        Task PairAsync(string uri);
        Task ApproveSessionAsync(ProposalStruct proposal, string account);
        List<WalletConnectSessionDto> GetAllActiveSessions();
        /// <summary>
        /// Sends the result of a signing request back to the requesting app.
        /// </summary>
        Task ReturnSessionResponse(RequestEventArgs<XrplSignTransactionRequest, XrplSignTransactionResult> e);
        Task DropSessionAsync(string topic);
        Task ClearAsync();
        IDictionary<string, Session> GetActiveSessions();
        bool SessionExist(string session);
        /// <summary>
        /// Looks up a session by topic; the name suggests a missing session does not throw.
        /// </summary>
        Session TryGetActiveSession(string topic);
    }
}
