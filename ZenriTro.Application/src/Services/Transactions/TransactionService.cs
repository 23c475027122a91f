/*
 * Builds unsigned XRPL transactions for the current wallet (payments, trust line changes, tickets,
 * offers), turns them into display DTOs, and submits them once the user signs. Each builder first
 * fetches the current wallet's ledger account info, takes its sequence, adds the shared source tag
 * and a memo, then passes the transaction to GetTransactionDetails. GetTransactionDetails uses
 * reflection to turn the transaction's properties into a name-to-text map for a confirmation
 * screen, and keeps the transaction object itself in the DTO. SignAsync is the separate later step
 * that resolves the signing wallet from the transaction's Account and submits through the client
 * service. The only state held here is the default fee type, kept in local storage.
 */
using System.Reflection;
using ZenriTro.Application.Commands.Transactions;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Transactions;
using ZenriTro.Application.Dtos.Wallet;
using ZenriTro.Application.Enums;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Application.Services.Xrpl;
using Wallet.Ex.XRPL;
using Wallet.Ex.XRPL.Extensions;
using Wallet.Ex.XRPL.Models;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Common.Common;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.Models.Transactions;
using Wallet.Ex.XRPL.Models.Utils;
using Wallet.Storage.Storage;
using XRPL_Helper.Extensions;

namespace ZenriTro.Application.Services.Transactions;

internal class TransactionService : ITransactionService
{
    /// <summary>
    /// Key-value storage, used here only for the default fee type setting.
    /// </summary>
    private ILocalStorageService _storage;
    private readonly IXrplClientService _xrplClientService;
    private readonly IWalletsService _walletsService;

    public TransactionService(ILocalStorageService storage, IXrplClientService xrplClientService, IWalletsService walletsService)
    {
        _storage = storage;
        _xrplClientService = xrplClientService;
        _walletsService = walletsService;
    }

    #region Main Tx Methods

    public TransactionFeeDto[] GetFeeTypes()
    {
        return Data.TransactionFees;
    }

    /// <summary>
    /// The stored text is parsed ignoring case. A missing key, null or unknown name makes TryParse
    /// fail, and the method returns default(TransactionFeeTypes), the member with value zero.
    /// Enum.TryParse also accepts plain digits, so "2" parses to value 2 even when no member has
    /// that value.
    /// </summary>
    public async Task<TransactionFeeTypes> GetDefaultFeeAsync()
    {
        string? feeTypeValues = await _storage.GetAsync(LocalStorageKeys.DefaultTransactionFeeType);

        bool worked = Enum.TryParse(feeTypeValues, true, out TransactionFeeTypes type);

        return worked ? type : default;
    }

    public async Task SetDefaultFeeTypeAsync(TransactionFeeTypes type)
    {
        // Stores the enum name so GetDefaultFeeAsync can parse it back. An undefined value is
        // stored as its digits, which that parse also accepts.
        await _storage.SetAsync(LocalStorageKeys.DefaultTransactionFeeType, type.ToString());
    }

    #region Payment

    /// <summary>
    /// Account comes from command.SourceWalletAddress, but Sequence comes from the current wallet's
    /// account info. The two are therefore expected to be the same address. No Fee is set here.
    /// </summary>
    public async Task<TransactionDetailsDto> PaymentAsync(TransactionPaymentCommand command)
    {
        AccountInfo accountInfo = await GetCurrentAccountInfo();

        // A memo is attached only when command.Memo has non-whitespace text, and it is hex-encoded
        // into a single MemoWrapper. Otherwise Memos stays null and the payment carries no memo
        // field.
        var payment = new Payment {
            Account = command.SourceWalletAddress, Sequence = accountInfo.AccountData.Sequence, Destination = command.DestinationWallet, DestinationTag = command.DestinationTag, SourceTag = XrplClientExtensions.SourceTag, Memos = command.Memo.IsNotNullOrWhiteSpace()
                ? new List<MemoWrapper>(1) {
                    new()
                        {
                            Memo = new Memo {
                                MemoData = command.Memo!.ToHex()
                            }
                        }
                }
                : null
        };

        var currency = new Currency {
            CurrencyCode = command.Currency.XrplCurrencyValidCode(), Issuer = command.CurrencyIssuer
        };

        // XRP amounts go through ValueAsXrp, and no SendMax is set for them. For issued tokens the
        // rounded amount falls back to 0 when rounding yields null. SendMax is then the same
        // currency and issuer at 110% of the amount, which caps what the sender may spend: 100
        // gives 100 * 1.1M = 110.0 before rounding.
        if (currency.IsXrp())
        {
            currency.ValueAsXrp = command.Amount.RoundTokenAmount(true);
        }
        else
        {
            currency.ValueAsNumber = command.Amount.RoundTokenAmount() ?? 0;
            payment.SendMax = new Currency {
                Issuer = currency.Issuer, CurrencyCode = currency.CurrencyCode, ValueAsNumber = (currency.ValueAsNumber * 1.1M).RoundTokenAmount()
            };
        }

        payment.Amount = currency;

        // Nothing is signed or sent here. The built payment travels in the returned DTO's Tx so
        // SignAsync can submit it later.
        return GetTransactionDetails(payment);
    }

    #endregion

    /// <summary>
    /// The wallet is looked up by the transaction's own Account and passed to Submit as is, even
    /// when the lookup returns null. Autofill is forwarded unchanged. The result carries the
    /// success check, the engine result code and message, and the submitted JSON.
    /// </summary>
    public async Task<TransactionResultDto> SignAsync(TransactionSignCommand command)
    {
        XrplWallet? wallet = await _walletsService.GetWalletByClassicAddress(command.Tx.Account);

        Submit submit = await _xrplClientService.Submit(command.Tx, wallet, command.Autofill);
        return new TransactionResultDto(submit.IsSuccessResult(), submit.EngineResult, submit.EngineResultMessage, submit.TxJson);
    }

    #endregion

    #region Trustlines

    public async Task<TransactionDetailsDto> SetTrustlineAsync(TransactionSetTrustlineCommand command)
    {
        AccountInfo accountInfo = await GetCurrentAccountInfo();

        // No flags are set, so a new trust line only states its limit, given as a
        // scientific-notation string. Fee is explicitly null, so the built transaction carries no
        // fee of its own.
        var trustSet = new TrustSet {
            SourceTag = XrplClientExtensions.SourceTag,
            Sequence = accountInfo.AccountData.Sequence,
            LimitAmount = new Currency { CurrencyCode = command.Token.XrplCurrencyValidCode(), Issuer = command.Issuer, Value = command.Limit.ToScientific() },
            Account = accountInfo.AccountData.Account,
            Memos = XrplClientExtensions.GetMemos("Trustline set tx"),
            Fee = null
        };

        return GetTransactionDetails(trustSet);
    }

    public async Task<TransactionDetailsDto> EditTrustlineAsync(TransactionSetTrustlineCommand command)
    {
        AccountInfo accountInfo = await GetCurrentAccountInfo();

        TrustSetFlags flags = 0;

        // Exactly one of the two NoRipple flags is always sent, so an edit restates the rippling
        // choice even when only the limit changed.
        if (command.NoRipple)
        {
            flags |= TrustSetFlags.TfSetNoRipple;
        }
        else
        {
            flags |= TrustSetFlags.TfClearNoRipple;
        }

        var trustSet = new TrustSet {
            SourceTag = XrplClientExtensions.SourceTag,
            Sequence = accountInfo.AccountData.Sequence,
            Flags = flags,
            LimitAmount = new Currency { CurrencyCode = command.Token.XrplCurrencyValidCode(), Issuer = command.Issuer, Value = command.Limit.ToScientific() },
            Account = accountInfo.AccountData.Account,
            Memos = XrplClientExtensions.GetMemos("Trustline set tx"),
            Fee = null
        };

        return GetTransactionDetails(trustSet);
    }

    public async Task<TransactionDetailsDto> DeleteTrustlineAsync(TransactionDelTrustlineCommand command)
    {
        AccountInfo accountInfo = await GetCurrentAccountInfo();

        // XRPL removes a trust line only once it is back at its default state: zero limit, zero
        // balance, and flags matching the account's default. The rippling flag therefore mirrors
        // the account's DefaultRipple setting: with DefaultRipple it clears NoRipple, without it
        // it sets NoRipple. Freeze is cleared as well.
        TrustSetFlags flags = accountInfo.AccountData.Flags.HasFlag(AccountRootFlags.LsfDefaultRipple) ? TrustSetFlags.TfClearNoRipple : TrustSetFlags.TfSetNoRipple;

        flags |= TrustSetFlags.TfClearFreeze;

        var trustSet = new TrustSet {
            SourceTag = XrplClientExtensions.SourceTag,
            Flags = flags,
            Account = accountInfo.AccountData.Account,
            Sequence = accountInfo.AccountData.Sequence,
            LimitAmount = new Currency { Value = "0", Issuer = command.Issuer, CurrencyCode = command.Token.XrplCurrencyValidCode() },
            Memos = XrplClientExtensions.GetMemos("Trustline delete tx"),
            Fee = null
        };

        return GetTransactionDetails(trustSet);
    }

    #endregion

    #region Tickets

    public async Task<TransactionDetailsDto> TicketCreateAsync(TransactionTicketCreateCommand command)
    {
        AccountInfo accountInfo = await GetCurrentAccountInfo();

        // TicketCount comes straight from the command. The account's current sequence is the one
        // this transaction consumes when it reserves the following sequence numbers as tickets.
        var ticketCreate = new TicketCreate {
            SourceTag = XrplClientExtensions.SourceTag, Memos = XrplClientExtensions.GetMemos("Tickets create tx"), Account = accountInfo.AccountData.Account, TicketCount = command.TicketsCount, Sequence = accountInfo.AccountData.Sequence
        };

        return GetTransactionDetails(ticketCreate);
    }

    public async Task<TransactionDetailsDto> TicketRemoveAsync(TransactionTicketRemoveCommand command)
    {
        AccountInfo accountInfo = await GetCurrentAccountInfo();

        // A ticket is dropped by spending it on an AccountSet that changes nothing. XRPL requires
        // Sequence 0 when TicketSequence is used, which is why the account's sequence is not taken
        // here even though account info is still fetched.
        var accountSet = new AccountSet {
            SourceTag = XrplClientExtensions.SourceTag, Memos = XrplClientExtensions.GetMemos("Drop Ticket tx"), Account = accountInfo.AccountData.Account, TicketSequence = command.TicketNumber, Sequence = 0
        };

        return GetTransactionDetails(accountSet);
    }

    #endregion

    #region Offers

    public async Task<TransactionDetailsDto> OfferSetAsync(TransactionOfferSetCommand command)
    {
        AccountInfo accountInfo = await GetCurrentAccountInfo();

        // TokenGet maps to TakerGets and TokenPay to TakerPays. Amounts come from each DTO's
        // Balance through GetCurrency.
        Currency get = GetCurrency(command.TokenGet);
        Currency pay = GetCurrency(command.TokenPay);

        // A present OfferSequence makes this an edit, because XRPL's OfferCreate cancels that
        // earlier offer and places the new one. Only the memo text differs between the two cases.
        string memoVal = command.OfferSequence.HasValue ? "Offer edit tx" : "Offer create tx";

        var offerCreate = new OfferCreate {
            SourceTag = XrplClientExtensions.SourceTag, Memos = XrplClientExtensions.GetMemos(memoVal), Account = accountInfo.AccountData.Account, Sequence = accountInfo.AccountData.Sequence, TakerGets = get, TakerPays = pay, Expiration = command.Expiration, Flags = command.Flags, OfferSequence = command.OfferSequence
        };

        return GetTransactionDetails(offerCreate);
    }

    public async Task<TransactionDetailsDto> OfferCancelAsync(TransactionOfferCancelCommand command)
    {
        AccountInfo accountInfo = await GetCurrentAccountInfo();

        // Only the OfferSequence of the offer to remove is needed besides the usual account,
        // sequence, tag and memo.
        var offerCancel = new OfferCancel {
            SourceTag = XrplClientExtensions.SourceTag, Memos = XrplClientExtensions.GetMemos("Offer cancel tx"), Account = accountInfo.AccountData.Account, Sequence = accountInfo.AccountData.Sequence, OfferSequence = command.OfferSequence
        };

        return GetTransactionDetails(offerCancel);
    }

    public Task<uint?> GetTransferRate(string account) => _walletsService.GetTransferRateAsync(account);
    #endregion

    /// <summary>
    /// Works for any transaction type, both freshly built ones and responses. Account,
    /// TransactionType and memo data are hidden from the map because they go into dedicated DTO
    /// fields. A payment whose Destination equals its Account is labelled "Swap", any other payment
    /// "Payment", and every other type uses its TransactionType name. For a PaymentResponse that
    /// has DeliverMax, Amount is also left out of the shown properties.
    /// </summary>
    public TransactionDetailsDto GetTransactionDetails(ITransactionCommon tx)
    {
        var hiddenProps = new HashSet<string> {
            "Account", "TransactionType", "Memos", "MemoValue"
        };

        var shownProps = new Dictionary<string, string>();

        var txType = tx.TransactionType.ToString();

        if (tx is IPayment iPayment)
        {
            txType = iPayment.Destination == tx.Account ? "Swap" : "Payment";

            if (tx is PaymentResponse { DeliverMax: not null })
            {
                hiddenProps.Add("Amount");
            }
        }

        var details = new TransactionDetailsDto {
            Account = tx.Account,
            Details = shownProps,
            Memo = tx.MemoValue,
            ServiceType = TransactionServiceTypes.Xrp,
            Type = txType,
            Tx = tx,
            ServiceIcon = "iVBORw0KGgoAAAANSUhEUgAAAFsAAABOCAYAAABPLWqxAAAAAXNSR0IArs4c6QAAEiVJREFUeF7tnHuYVMWVwM+puq9+zYthZngFBBRlVlQ0gEJUJKAC0SjIJsHViCJERUUlru7GoH58iWwWkEiIi7IuEXVRURNZ45Mo+AWfBA2IDg8BEXBg3t19X1W1e7vnzvQM3X3vDENP+y33j6nvTFXdqvp13apzTp17EU5cOSOAOWvpRENwAnYOJ8EJ2Cdgd47A7WsWn2mDXf/ItHm7O3eH41srr2f2urrtK4kQD1xafNqXXhjmrlnUhwl5pgBRI6G9YvG0O+JedXKdn7ewX67d9gsO8EsCcP/k4qEPZgNz1Zo1tAIPTgdqbbEBiyQOBb+desefcg3Tq728hL2udlt/G8UXbueZYBOuLB72dqbBzHlh2QRGbLJjQPEGgEMwpEq9TAKsWjx1zodeAHKZn5ewX6j5dLsQ0B8QAYRwkj0c6cVTiofuaQ/ntueWDLNl6axNwaYX3byBcSjsxUJXCC6e/+2UW7/KJdBsbeUd7OdrPnkFBJx/VKcR3gG0Z08pHt4C/K61y8ssYNfGeiov/b2k6XABFEADNICT9v6q6eRCXa0sKji0av7Y+XY+AM8r2M/WfDIdhFgOCfVfAAKCAAGuDAJ+dVXpGb9ywd32wu+urpfYV1+U6NsS/wsDQFMr1jNrgiNVC6zFV9785xOwUwisqdn6HRDWJylom5G3oE5aYCgPm1ZSufeuF5ZfGJPs8qo+sCEbyFO+ppNVk7y36MrZW7obeN7M7GeqP/6jQBzjrNGJtdqd0a7cmu7du2f33L0HDg3dWYrrYjTGALQER+evDjpooIHeLBfWmT16m4GLgelPPHz57Ye6E3hewH6qevM8IfjdQACAp+BIIzPLxr279/51q3lowZFi9aCDt/VK4naxu+lJ1fLgkAm9Fk2cver/NewnDn0wmiJZmw5CszLSJuvI4cMal4mwFPL7N2qqHgfDAFABwIA0qQpu/pBq1Vm/D/37pNmvdxfwbp3ZK4+8348yfN/ZCN1lw9kQM8mxxqjSZMWpEglZTvnt8YPT9tQfPugHHqGCDP5G+75sitcWTp75mZ86XV2mW2E/8c0HzwohzvMzKCOuS7V1dZpaEjGQEuEs4QDi4GcNh+782qo5aJkAsgKQLS2PQVmPJhyJUenRxdNuqPHTbleW6TbYKw++NxcIzm3ZCDOOSgBnAmurj4QgrNhElVnK9gmNlr56c+3eJ00AUADAKy0/goOLOGgPTZj5ZFeC9HOvboG94uCmUQjimbZKXWalr7G2IWigjTQYsDhwIC07KQFHjlnG05vr9z3tDNixXqSUkaeTB9aREYUG/WTBpddv9AOpq8rkHPaKrzb1FZJ4p2UALmP3H+1kozGqNppxlUSChrthptMMv2g6PLuOR7+xbQDJod1M2ZVT0wKJyuX7rdESV5//9SX/tKOrYHrdJ+ewf//1u08i4shExxCAC0jM03QysyzpyJGaAlocigMS4UDOVN7m7PCX8SP3Vxux6nQz253hbloUw4oeMXIyxviyhZdf3+gFqivycwp7+YGNtwgBc3wtH4JjY01doRmgDBXJl28jxoy1VY3VL/gFU1ZPBwV0rv9m/HVP+a1zLOVyBnvpvndGEEL+q3VDzG6YxxsawzFhyRhQjbR2e4bqMdt8cadR/VLL4t1+SreTex+m3y3Q8S8PXnzNe8cC0k/dnMBetO/NPjJVXk3VIrKhtmOG1qTHwjyspJqHfsaTKLM3WntvEzcO+6mg2hjoVYvDJUFXLhg3/SgXrp97+C2TE9gP73/7cRDwXT+dsnRdi8fiBWZQMpAQZ4nuyMROeFSE4DUHrYbFMdOo8ZjYiQegKE56l8ZEuaKL1fMvvc7zCM7PONKVOe6wF+1b/xginuMJDQHMhniBYRlBFqSGoBJL1T6O9kcl/VWZ/m8ztuOwHV0dt4waoADAALKl4UbsVRiDcs3C1+ePv3pTZ4Fmq3fcYP/m6w1nA7PvR8ReKcpGYua1l5lpy1Y0VqQTLrGAFHcpUkRgKTQ7KqOA2loz/ky9MHYCY0ApBcYYAKWQTg4g0Qoa4ZRwlG8PaUX/c/eYy7tUSzkusP9t319mAvAb/SwAwjCCelO82NSILVTJMQC7/DIYe6PB0j82uVXr5+ZFMewTMnixxvDJX1wwvcpPHT9luhz2wr1v/k6AOLtFcU47lx1XKid21Cw0mB20NGICdZyrPnysXj7YDPkMYFe9FV9rcLvODxgtzktLDFKmxOGN+eOmtxphfipnKNNlsBd8+eZwiYpHHHe0iyxjajLViuoluiwkWyW6Xy2lK8rpzHqpkRl/88MMGUqFUT4waJF9mqSuvXfklUf81MtUpktgL/jy1RmAOMMXjLgdsfR4D0OjFpeJ5bjvEJ2zxuZFp1l2O3w88m3BNsSZ+aktRB3jHCghrftns+y27+QXmVJpJCZ6BoS06p/HTN3aWeDHBHvh7vUVJrHuESDOcjqQbRFAIShEzRIDWNhU0BBIeId1Ol+/pj9dUQi+N8qsV2zG6v1oK2ocCyM26R8w4bV/PXfqOkRM3et98e807Pm7XzuTIF/spxU07SCPW2W6BISp2ClDxU87nSmjc/aqySzfs7WwCb8jW6AHbOmxfzl/yoGOtNkp2PN3v7IIEM7w0xA1WIlpWKWWCianxPZrrueyHAPYZjHrfQbY4KmQA4OgQSpCMdRUDk/dc97UzX44OGU6BHvBrjfKDTDnCRCeoClHGeJWuY08aCjCEBkeu/Ye1vYdz1k+YoNls5cYsDa6tbvht++XwjAY0EnfgGW/VVATefnWiROdU9Csl2/Y9+1ZN/7/HHF3et3QyacmD6Nu9zVUEJYMRjLYJpPW7Qbj5Ee+zcVHHPhHrVpV8rAik5YVNKBMNcAO6WLFXaOnZPWt+IJ9786Xfw0ghnmBFihQNXhPxqBUl8EGCnY6i9G9j7vf5ZssBBxgKDYA500ekRWJHyFgkx7BqMCgzZ+fd+7UjN7DrLDv3rnudAR+OwCUe4EmttAUk/cyKURMBWPpwsfah5Plt8ybAOi7TFiHXKcKSVherU6WVJkCU8JRrAha+LYwyMvpTP2MsO/e8dKPkJAfc976ABFCIJ2sWFAkWaKfoaGwKJgtGprrKHIDFb6VsvgUAHZxIaKexpozy3VRpBlEky17yc9HTW1j6qeFPW/XH+cAh4uSXjUOiCTFu3a0HNChNwXsoasAnKLl9RR82/KFENUIuN5Pv1ULe4bioCmWvXTuiCvaWKppYd+1Y22ZAHI/gCjjXAABTG4QxHFppJdljmHNgoGWJGRTJnqL6uY8GU5Fd4v8lskoIAoIHyGI6oTZJjgApsxxVyYAgRiUBhluA4P8989HTDoqeCjrmj236sWbEOBCb2dHMkaPEJC0uOgjESzXFccnnYg0SJqWrjryLZJRiCMEyMbWE+nmWMSWE+qkLHERDugQ0Eyxeu7Zl73Vad/InKoXhxJgPwOAnn4eI6dMwMQKTZBepoKyTRNxM9+6iwD9K0HwdDwpligL6KIxwKRltw6fmIwTz3D5Uv3mVK3pCYLOIiCG+lGFnLYUhqECIQ1hEgZMCVPe3GprprTG9rk97N58BKihhOwgAhPhaRySy2brlewfCqCKKYpUXbxPZGn1HZWXeIaz+YLtNnTz589fAYKfj4ilbieSaTLSN7m2u2u6AApIIzbtqxLa35CEyQk6elPeXgRwl4Rkl1cHCYNIIA6ybInld5w9OWswfuq9OgTbqXjL58+dKoDPFIClyRu1N2iPliNcqQhxaQBTiWIS0aoapizlnmeU/px5WSzV7OdGMqEfU8Q6L3+8ZIgyVecHNEqX3Fx5SYeiqToM2/2lZm1/+npEHONsxu7lbNKJzdmF2CwnlhWOwRLUBiIhPUwlf9RDAlgvEfI5gezeSORCVk0MS4b9liqFVt1cOTbl7R2vZyGZ32nYTuWZ25++DAFHI0IPP1OKIIEipgwIEtrXlojMCbDunNEyIXsp0n1ebnLJ5gWKAVHFYstuOWNSp4N5jgm2A3zGlj8MIRL9qXCAZ4wtaGtCFqFaUcTlU4QiBSwqUrxlmYbd8uxkWHg6lo+AhkTpTglIg9ecpKZQVR22SJa1+pbhk44piOeYYbudve6zp64lAOd6r+BJtVsWqJUKbYAma/2ZjEwkHYOJV/GSbx4kr66WEUSjRpTtrZAz9JhxVbFFQDbEqjLsu3ZaZeUxq7BdBtvp/E+3PTlKcJiEBEq8ZoybXyqCJxUSpZ9QaERQsBNRqm60ahenMqEHZKAHWvaWFIPQNQSdlHJRoBhiv6zDIz87c7zvwwGvMXcpbKex67euKbHBvA1AlPg4Z09oMxHQinrLobOIIhVaxFlW/Lh8vPSGNvmminQfQeK5qRHDVhQLN8pN1qpZ51zSoWOvnMN2G5y+ddVPAGBkRq97O1ayTZTeSmhQgRQcwhR0Ns5mV7hHtHzLzty68KTu+wQhqhIl5fsj6ZcNyoVKDW7IJls6u3KCY3J3+EC322A7DV+99Q+DueA/xsQs93dVkPCAHpI2GLVAWCRC3zt/aUTeQ8DxrWe/qAANdXZYMeGBGysv8n3463Xf9vldvoy0b+CqrY+VSFxyfCvFTp6fDbSfUnBSTxo6XSiSnAj1c2+aEkjZ5gXgNPkK0n0SJbG0AVltlR6UdW6TqHHnrGEXp2ycHUXpXf64w3a68I+fPjFIAJ9GAYv9+lYGk+LTS8MFZ1gETJd22mO0lFXGzVeJtJ9isz8m04ltMxtqCqQx+4EbT7so4/dMvDH6K5ET2E5Xpm55YhwgHw+uP9sjVRmqQ7Xy89WAWiEoMj9Gk/OjUCCNKqXVvoZviTDG2bM3nTr2IV/lj7FQzmAngH+68i4AkVhO3CvbxCsmwZJTlB4XSgEl7Orh2cZLEG0Npf1+mDjmN+r2Lqk+dtuM4RP9/Th+bpylTE5h/3DzfxYhtWYgJ4nlJKngZQ8VGKAWDumnlpwLMsW2FqrrmWo+ORECVEn+hjhvsScU6fb5brlkSuJ2o9D1O2edNt45Y8zJlVPYzoh+uHnFhYKKsc0nO4lVxVWrk8duR8v/ECgfXhEoHilktFJVSdc4cepLQBplpG0CbNqv8S37qM0i3BT33ThwzJqcUG5uJOewnXZ/8PF/XAAELkj0oeVMMsPCwjmEJDV4ttZnUiColQkE3t6DQoGYMpVqvBxKTj63maPmPbV/0FsL5uP81P36uHPvFtjOqCb/7dFbAESR3xGWk0D5sHC/yWpADbTWcVYWwRSUMxxftZvbnFMravyd2sbc60+d8LXftruqXLfB/v6HjxaqVEznnBf5tc4rg+WnDwiWni8rsuwCkAitp0h8hU8IwzpkNsbvnDV03MddBbAj9+k22E4nL928fDSgGOPXF4JAcVSg70W9w8XnACWMIOoyUl9fpmSWHeAGu2fGwNE5/xpDy17RkV/meJSdsHnZecDFaL/3LkKlYFTkpMsLQ5Feqiw3ZHw3L+UtM86FbDbFVsVE9MFbT/aONvXbl46W69aZ7XZ2/OZHbgDGC4FQAJ7ywmIGuTLQu9+ZBb1HqAGtj6fvj3Nixo3PWFSfecPQccfk/O8o3Pbl8wL2pZuWFugKTEUBBX4GxCV47trgWWPlcGARlYiZ8SgXESzdbIrXR6+ZVXlRp4+z/PTJT5m8gO10dOyHS0YCkOSnMbJe/L3159z+3pqtW5VYqGFJIKRehYSmDZFgliWbUWPhtYNG58Qc9+p53sB2Ovq99x8eB0Kclkk7IYD73x55W8snLh7d+vp3tGBgSSASvsB5ocgNQXZSxhiJNzatiOr2g505CfcC15n8vIKdBL7kaiAikhyM+9K5Y41g44YRtx+lSTxetfEyTVPu00La4ESVZg94LBrbYzTGp9xQObZDsR2dgei3Tt7BHr3xoQjK8g8EiIgzw1sMTMP+07tj7k5riKz8fP0N4cKipbIiJ5YTUzdq6mobps+qHJvTb0B5Qc872E6HR324eDjhvPmVbABOyEebzpmb0RBZdfDVEJiFSyPB0HQmGMaaYguuOem8B7wGn+v8vITtQBi5aeFEAFrBBW/64Nx5ng6jR6veHBRRg6ttxmqbiPjJTf2/5+ujALkEnrewh65fFo4E4pc0xgN/3jb2Zs9TcQfa6h3v/ijG7S0zT7mgW75I6fXD5S1sp+ND188Pbxs73xdor4HmQ35ew84HQF3ZhxOwu5Kmx71OwM4h7P8FxKdi1hu4NdIAAAAASUVORK5CYII="
        };

        // Walks the public properties of the runtime type, not the interface. Null values and
        // hidden names are skipped. Each remaining property takes the first matching route: URI,
        // Destination, NFTokenId and Date go to their own DTO fields, then Currency-like values
        // and memo lists are handled, and last come the simple types. Anything matching none of
        // these, such as nested objects or bools, is silently dropped.
        foreach (PropertyInfo txProp in tx.GetType().GetProperties())
        {
            string propName = txProp.Name;

            if (txProp.GetValue(tx) is not {} propVal || hiddenProps.Contains(propName))
            {
                continue;
            }

            if (propName.Equals("URI", StringComparison.InvariantCultureIgnoreCase))
            {
                string? propValStr = propVal.ToString();

                // Only a hex URI is decoded, and the decoded text goes both into details.Uri and
                // the map. A non-hex URI falls through, and as a string it ends up shown raw by
                // the simple-type check.
                if (propValStr != null && propValStr.IsHex())
                {
                    string uriVal = propValStr.FromHexString();

                    details.Uri = uriVal;
                    shownProps.Add(propName, uriVal);

                    continue;
                }
            }

            // Matched by name only, ignoring case, for any transaction type. The destination goes
            // to details.Destination and is not added to the map.
            if (propName.Equals(nameof(IPaymentChannelCreate.Destination), StringComparison.InvariantCultureIgnoreCase))
            {
                details.Destination = propVal.ToString();

                continue;
            }

            if (propName.Equals("NFTokenId", StringComparison.InvariantCultureIgnoreCase))
            {
                details.NFTokenId = propVal.ToString();

                continue;
            }

            // A Date that is not a DateTime falls through to the later checks. "F" is the full
            // date and long time pattern of the current culture.
            if (propName.Equals("Date", StringComparison.InvariantCultureIgnoreCase) && propVal is DateTime dtVal)
            {
                details.CreateDate = dtVal.ToString("F");

                continue;
            }

            // XRP values show only their Currency text, or an empty string, and issued currencies
            // show only their readable name. Currency amounts show value and name, for example
            // "110 USD" style text. A non-empty memo list is skipped; an empty one falls through
            // and fails IsSimpleType.
            switch (propVal)
            {
                case XRP xrpVal: {
                    shownProps.Add(propName, xrpVal.Currency ?? "");

                    continue;
                }
                case IssuedCurrency icVal: {
                    shownProps.Add(propName, icVal.Currency.CurrencyReadableName());

                    continue;
                }
                case Currency cVal: {
                    var num = cVal.GetValue();

                    shownProps.Add(propName, $"{num} {cVal.CurrencyValidName}");

                    continue;
                }
                case List<MemoWrapper> { Count: > 0 }:
                {
                    continue;
                }
            }

            if (IsSimpleType(propVal))
            {
                shownProps.Add(propName, propVal.ToString() ?? "");
            }
        }

        return details;
    }

    #region Private

    private bool IsSimpleType(object value)
    {
        // Accepts strings, the listed integer widths, decimal and enums. Anything else, such as
        // bool, byte, double or DateTime, returns false, so GetTransactionDetails leaves it out of
        // the map.
        return value is string or int or uint or ulong or short or ushort or long or decimal || value.GetType().IsEnum || (value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(Nullable<>) && value.GetType().GetGenericArguments()[0].IsEnum); // Handles nullable enums
    }

    /// <summary>
    /// Building needs only the current wallet's address, so read-only wallets can build too.
    /// </summary>
    private async Task<AccountInfo> GetCurrentAccountInfo()
    {
        // Account info is read from the ledger on every build. Two transactions built before
        // either is submitted therefore get the same Sequence.
        CurrentWalletDto currentWallet = await _walletsService.GetCurrentWalletAsync();

        return await _xrplClientService.AccountInfo(new AccountInfoRequest(currentWallet.Address));
    }

    /// <summary>
    /// Converts a token DTO into an amount, using Balance as the value. XRP goes through
    /// ValueAsXrp. For tokens there is no zero fallback, unlike PaymentAsync, so a null rounding
    /// result is assigned as is.
    /// </summary>
    private static Currency GetCurrency(XrpCurrencyDto tokenInfo)
    {
        var currency = new Currency {
            Issuer = tokenInfo.Issuer, CurrencyCode = tokenInfo.CurrencyCode
        };

        if (currency.IsXrp())
        {
            currency.ValueAsXrp = tokenInfo.Balance.RoundTokenAmount(true);
        }
        else
        {
            currency.ValueAsNumber = tokenInfo.Balance.RoundTokenAmount();
        }

        return currency;
    }
    #endregion
}
