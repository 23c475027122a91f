/*
 * Holds a session list that SetSessions stores and marks as loaded.
 */
using System.Collections.Generic;
using ZenriTro.Application.Dtos.WalletConnect;

namespace Wallet.UI.App.Models.WalletConnect;

public class WalletConnectSessionAllModel : BaseModel
{
    public IReadOnlyList<WalletConnectSessionDto> Sessions { get; private set; }
    /// <summary>
    /// Hides BaseModel.IsLoaded, so a reference typed as BaseModel reads the base flag, which this
    /// class never sets.
    /// </summary>
    public new bool IsLoaded { get; private set; }

    public void SetSessions(IReadOnlyList<WalletConnectSessionDto> sessions)
    {
        Sessions = sessions;
        IsLoaded = true;
    }
}
