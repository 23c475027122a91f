/*
 * Holds what a transaction confirmation view shows. Update copies a transaction's service,
 * account, type, key-sorted details, proposal and dApp request, and derives the display flags from
 * them. UpdateDestination and SetTransactionFee then fill the destination card and the fee label,
 * and ChangeAccount replaces only the account.
 */
using System.Collections.Generic;
using System.Linq;
using ZenriTro.Application.Dtos.Transactions;
using ZenriTro.Application.Dtos.Wallet;
using ZenriTro.Application.Enums;
using Reown.Core.Models.MessageHandler;
using Reown.Sign.Models;
using Wallet.UI.Components.Label;
using ZenriTro.Application.Services.WalletConnect;

namespace Wallet.UI.App.Models.Transaction;

public class TransactionConfirmModel
{
	public string Icon { get; private set; }

	public string Name { get; private set; }

	public string Account { get; private set; }

	public WalletShortInfoDto Destination { get; private set; }

	public TransactionServiceTypes ServiceType { get; private set; }

	public string Type { get; private set; }

	public bool DisableChangeAccount { get; private set; }

	public bool ShowDestination { get; private set; }

	public bool ShowDetails { get; private set; }

	public bool ShowTransactionFee { get; private set; }

	public Dictionary<string, string> Details { get; private set; }

	public ProposalStruct? Proposal { get; private set; }

	/// <summary>
	/// Has a public setter, but only SetTransactionFee keeps TransactionFeeLabelType in step with
	/// it.
	/// </summary>
	public TransactionFeeTypes TransactionFeeType { get; set; }

	public LabelTypes TransactionFeeLabelType { get; private set; }

	public RequestEventArgs<XrplSignTransactionRequest, XrplSignTransactionResult> DAppRequest { get; private
		set; }

	public TransactionConfirmModel()
	{
		Details = new Dictionary<string, string>();
	}

	public void Update(TransactionDetailsDto transaction)
	{
		Name = transaction.ServiceName;
		// The URL is used whenever it has non-blank text; otherwise ServiceIcon is used, even if
		// it is null.
		Icon = string.IsNullOrWhiteSpace(transaction.ServiceIconUrl)
			? transaction.ServiceIcon
			: transaction.ServiceIconUrl;
		Account = transaction.Account;
		ServiceType = transaction.ServiceType;
		Type = transaction.Type;
		// Re-sorting by key replaces the empty dictionary the constructor created.
		Details = transaction.Details.OrderBy((x) => x.Key).ToDictionary();
		Proposal = transaction.Proposal;
		DAppRequest = transaction.DAppRequest;
		// Wallet-connection transactions lock the account; every other service type leaves it
		// changeable.
		DisableChangeAccount = transaction.ServiceType == TransactionServiceTypes.WalletConnection;
		// The fee row is shown only for dApp requests whose details hold no "Fee" key.
		ShowTransactionFee =
			transaction.ServiceType == TransactionServiceTypes.WalletConnection &&
			!Details.ContainsKey("Fee");
		// The memo row appears only when the memo has non-blank text.
		Description = transaction.Memo;
		ShowDescription = !string.IsNullOrWhiteSpace(transaction.Memo);
	}

	public bool ShowDescription { get; set; }
	public string Description { get; set; }

	public void UpdateDestination(string issuer, string description, string icon)
	{
		// A blank or null issuer sets Destination back to null, so an earlier destination does not
		// stay visible.
		ShowDestination = !string.IsNullOrWhiteSpace(issuer);

		Destination = ShowDestination
			? new WalletShortInfoDto
			{
				Account = issuer,
				Description = description,
				Icon = icon
			}
			: null;
	}

	public void ChangeAccount(string account)
	{
		Account = account;
	}

	public void SetTransactionFee(TransactionFeeTypes fee)
	{
		TransactionFeeType = fee;
		// Example: Medium maps to Information; any value other than Low, Medium or High falls back
		// to Note.
		TransactionFeeLabelType = fee switch
		{
			TransactionFeeTypes.Low => LabelTypes.Warning,
			TransactionFeeTypes.Medium => LabelTypes.Information,
			TransactionFeeTypes.High => LabelTypes.DangerModerate,
			_ => LabelTypes.Note
		};
	}
}
