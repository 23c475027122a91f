using ZenriTro.Application.Dtos.WalletConnect;

namespace ZenriTro.Application.Services.WalletConnect;

/// <summary>
/// Contract for the wallet side of WalletConnect sessions; InitializeAsync must run before the
/// other members, which use the client it creates. Pairing, session approval and signing replies for
/// apps connected through Reown.
/// </summary>
public interface IWalletConnectService
{
    Task InitializeAsync();
    /// <summary>
    /// Pairs using a connection uri received from the external app.
    /// </summary>
    Task PairAsync(string uri);
    Task ApproveSessionAsync(Reown.Sign.Models.ProposalStruct proposal, string account);
    /// <summary>
    /// Sends the result of a signing request back to the requesting app.
    /// </summary>
    Task ReturnSessionResponse(
        Reown.Core.Models.MessageHandler.RequestEventArgs<XrplSignTransactionRequest, XrplSignTransactionResult> e);

    IDictionary<string, Reown.Sign.Models.Session> GetActiveSessions();
    bool SessionExist(string session);
    Task DropSessionAsync(string topic);
    Task ClearAsync();

    /// <summary>
    /// Looks up a session by topic; returns null rather than throwing when the topic has no active
    /// session.
    /// </summary>
    Reown.Sign.Models.Session TryGetActiveSession(string topic);
    List<WalletConnectSessionDto> GetAllActiveSessions();
}
