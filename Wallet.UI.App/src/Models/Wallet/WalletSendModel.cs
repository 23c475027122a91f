/*
 * Holds a send form's data: the source address, transfer fee settings, the user's wallets,
 * recipient wallets and tokens; every list starts null.
 */
using System.Collections.Generic;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Wallet;

namespace Wallet.UI.App.Models.Wallet;

public sealed class WalletSendModel
{
	public string FromAccountAddress { get; set; }
	public uint? TransferFee { get; set; }
	public decimal TransferFeePercent { get; set; }
	public decimal TransferFeeAmount { get; set; }
	public List<WalletDto> MyWallets { get; set; }
	public List<WalletDto> ToWallets { get; set; }
	public List<XrpCurrencyDto> Tokens { get; set; }
}
