/*
 * Data holders for one transaction flow. TransactionDetailsDto gathers what is shown and signed:
 * service info, account, display details, the XRPL transaction, an optional session proposal and
 * an optional dApp signing request. TransactionFeeDto names one fee of a given type and amount,
 * and TransactionResultDto reports the outcome.
 */
using ZenriTro.Application.Enums;
using ZenriTro.Application.Services.WalletConnect;
using Reown.Core.Models.MessageHandler;
using Reown.Sign.Models;
using Wallet.Ex.XRPL.Models.Transactions;

namespace ZenriTro.Application.Dtos.Transactions;

public class TransactionDetailsDto
{
    public TransactionServiceTypes ServiceType { get; set; }
    public string Type { get; set; }
    public string ServiceName { get; set; }
    public string ServiceIcon { get; set; }
    public string ServiceIconUrl { get; set; }
    /// <summary>
    /// Defaults to true, so a caller must set it to false explicitly to opt out.
    /// </summary>
    public bool Autofill { get; set; } = true; 
    public string Account { get; set; }
    public string CreateDate { get; set; }
    public Dictionary<string, string> Details { get; set; }
    public ITransactionCommon Tx { get; set; }
    public ProposalStruct? Proposal { get; set; }
    public string Memo { get; set; }
    public string Destination { get; set; }
    public string Uri { get; set; }
    public string NFTokenId { get; set; }
    public RequestEventArgs<XrplSignTransactionRequest, XrplSignTransactionResult> DAppRequest { get; set; }

}

public sealed class TransactionFeeDto(TransactionFeeTypes type, string name, decimal amount)
{
    public TransactionFeeTypes Type { get; set; } = type;
    public decimal Amount { get; set; } = amount;
    public string Name { get; set; } = name;
}

public sealed class TransactionResultDto
{
    public TransactionResultDto()
    {
    }
    /// <summary>
    /// Sets all four values at once; the first three stay settable afterwards.
    /// </summary>
    public TransactionResultDto(bool isSuccess, string status, string statusDescription, object txJson)
    {
        IsSuccess = isSuccess;
        Status = status;
        StatusDescription = statusDescription;
        TxJson = txJson;
    }

    public bool IsSuccess { get; set; }
    public string Status { get; set; }
    public string StatusDescription { get; set; }
    /// <summary>
    /// Get-only, so only the four-argument constructor fills it; the parameterless constructor
    /// leaves it null.
    /// </summary>
    public object TxJson { get;}
}
