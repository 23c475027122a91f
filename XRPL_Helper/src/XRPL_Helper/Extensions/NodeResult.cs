/*
 * Turns the AffectedNodes metadata of one XRPL transaction into grouped views: offers and trust
 * lines that were created, modified or deleted, modified account roots, per-account change
 * summaries, signed balance changes and, for OfferCreate transactions, a list of inferred trades.
 * Each constructor stores the optional filter account and then calls one of two Initialize
 * overloads, one for a TransactionStream and one for a TransactionSummary, which fill the list
 * properties in a single pass. When an account is given, most lists keep only entries that name it
 * as offer owner, account root or trust line issuer; without one, all entries are kept. The list
 * properties are set only inside Initialize, so any that an early return skips stay null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wallet.Ex.XRPL.Models.Enums;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.Models.Subscriptions;
using Wallet.Ex.XRPL.Models.Transactions;
using XRPL.DataRippleService.Enums;
using XRPL.DataRippleService.Exchanges;

namespace XRPL_Helper.Extensions
{
    /// <summary>
    /// Holds the parsed result of one transaction; every property has a private setter and Response
    /// is readonly, so the object does not change after construction.
    /// </summary>
    public class NodeResult
    {
        /// <summary>
        /// Trades inferred from an OfferCreate; empty for other transaction types, and null when
        /// Initialize returns early or, on the stream path, skips its main block.
        /// </summary>
        public IReadOnlyList<ExchangeObject> History { get; private set; }
        /// <summary>
        /// Offers the transaction created, matched on the New state's Account when a filter account
        /// is set.
        /// </summary>
        public IReadOnlyList<NodeInfo<LOOffer>> CreatedOffers { get; private set; }
        /// <summary>
        /// Deleted offers, matched on the Final state's Account when filtered.
        /// </summary>
        public IReadOnlyList<NodeInfo<LOOffer>> DeletedOffers { get; private set; }
        /// <summary>
        /// Modified offers that carry a Final state, matched on that state's Account when filtered.
        /// </summary>
        public IReadOnlyList<NodeInfo<LOOffer>> ModifiedOffers { get; private set; }
        /// <summary>
        /// Account roots from ModifiedNode entries that have a Final state, narrowed to the filter
        /// account when one is set.
        /// </summary>
        public IReadOnlyList<NodeInfo<LOAccountRoot>> ModifiedAccountRoots { get; private set; }
        /// <summary>
        /// Modified trust lines, kept when the filter account is the issuer on either the low or
        /// the high limit.
        /// </summary>
        public IReadOnlyList<NodeInfo<LORippleState>> ModifiedRippleStates { get; private set; }
        public IReadOnlyList<NodeInfo<LORippleState>> CreatedRippleStates { get; private set; }
        /// <summary>
        /// Modified, then created, then deleted trust line records on the stream path; only
        /// modified ones on the summary path.
        /// </summary>
        public IReadOnlyList<BalanceChangeData> BalanceChange { get; private set; }
        /// <summary>
        /// One entry per account touched by a trust line or an account root change, narrowed to the
        /// filter account when set.
        /// </summary>
        public IReadOnlyList<AccountChanges> AccountChanges { get; private set; }
        /// <summary>
        /// Set only by the two stream constructors; null when built from a TransactionSummary.
        /// </summary>
        public readonly TransactionStream Response;
        /// <summary>
        /// The transaction sender; left null by the single-argument constructor.
        /// </summary>
        public string InitialAccount { get; private set; }
        /// <summary>
        /// Optional filter account; null means no filtering anywhere in Initialize.
        /// </summary>
        private readonly string _Account;

        /// <summary>
        /// Builds an unfiltered view: _Account and InitialAccount both stay null.
        /// </summary>
        public NodeResult(TransactionStream response)
        {
            Response = response;
            Initialize(response);
        }

        public NodeResult(TransactionSummary tx, string account)
        {
            // Must be assigned before Initialize runs, because every filter inside reads it.
            _Account = account;
            // Taken from the transaction itself, so it is the sender regardless of which account
            // is used as the filter.
            InitialAccount = tx.Transaction.Account;
            Initialize(tx);
        }


        public NodeResult(TransactionStream response, string account)
        {
            Response = response;
            _Account = account;
            InitialAccount = response.Transaction.Account;
            Initialize(response);
        }

        /// <summary>
        /// Buckets the affected nodes by node kind and ledger entry type, applies the account
        /// filter, then derives account changes, trades and balance records from the trust line and
        /// account root buckets.
        /// </summary>
        void Initialize(TransactionStream response)
        {
            var affectedNodes = response.Meta.AffectedNodes;
            // With no affected nodes every list property stays null rather than becoming an empty
            // list.
            if (affectedNodes == null || affectedNodes.Count == 0) return;
            var createdOffers = affectedNodes.Where(c => c.CreatedNode != null && c.CreatedNode.LedgerEntryType == LedgerEntryType.Offer)
                .Select(c => new NodeInfo<LOOffer>(c.CreatedNode))
                .ToList();
            // A created node only has a New state, so the owner check reads New; the deleted
            // offers below read Final instead.
            if (_Account != null) createdOffers = createdOffers.Where(c => c.New?.Account == _Account).ToList();
            CreatedOffers = createdOffers;

            var deletedOffers = affectedNodes.Where(c => c.DeletedNode != null && c.DeletedNode.LedgerEntryType == LedgerEntryType.Offer)
                .Select(c => new NodeInfo<LOOffer>(c.DeletedNode))
                .ToList();
            if (_Account != null) deletedOffers = deletedOffers.Where(c => c.Final?.Account == _Account).ToList();
            DeletedOffers = deletedOffers;

            // Modified nodes without a Final state are dropped here, so later Final accesses on
            // these arrays never meet a missing final state.
            var modifiedAccountRoots = affectedNodes.Where(c => c.ModifiedNode is { Final: not null } && c.ModifiedNode.LedgerEntryType == LedgerEntryType.AccountRoot)
                .Select(c => new NodeInfo<LOAccountRoot>(c.ModifiedNode)).ToArray();

            // These unfiltered arrays are kept alongside the filtered properties; the trust line
            // dictionary and the balance records below start from them.
            var modifiedRippleStates = affectedNodes.Where(c => c.ModifiedNode is { Final: not null } && c.ModifiedNode.LedgerEntryType == LedgerEntryType.RippleState)
                .Select(c => new NodeInfo<LORippleState>(c.ModifiedNode)).ToArray();


            var createdRippleStates = affectedNodes.Where(c => c.CreatedNode != null && c.CreatedNode.LedgerEntryType == LedgerEntryType.RippleState)
                .Select(c => new NodeInfo<LORippleState>(c.CreatedNode)).ToArray();

            // Deleted trust lines feed only the balance records; they are not added to the
            // per-account dictionary or to any property.
            var deletedRippleStates = affectedNodes.Where(c => c.DeletedNode != null && c.DeletedNode.LedgerEntryType == LedgerEntryType.RippleState)
                .Select(c => new NodeInfo<LORippleState>(c.DeletedNode)).ToArray();
             
            var modifiedOffers = affectedNodes.Where(c => c.ModifiedNode is { Final: not null } && c.ModifiedNode.LedgerEntryType == LedgerEntryType.Offer)
                .Select(c => new NodeInfo<LOOffer>(c.ModifiedNode)).ToArray();

            // Filtering is applied after the arrays are built, so the unfiltered arrays stay
            // available for the steps below.
            ModifiedAccountRoots = _Account == null ? modifiedAccountRoots.ToList() : modifiedAccountRoots.Where(c => c.Final?.Account == _Account).ToList();
            // Both sides of a trust line are checked, so the line matches whichever party the
            // filter account is.
            ModifiedRippleStates = _Account == null ? modifiedRippleStates.ToList() : modifiedRippleStates.Where(c => c.Final?.LowLimit.Issuer == _Account || c.Final?.HighLimit.Issuer == _Account).ToList();
            // Created trust lines are filtered through New, since a created node has no Final.
            CreatedRippleStates = _Account == null ? createdRippleStates.ToList() : createdRippleStates.Where(c => c.New?.LowLimit.Issuer == _Account || c.New?.HighLimit.Issuer == _Account).ToList();
            ModifiedOffers = _Account == null ? modifiedOffers.ToList() : modifiedOffers.Where(c => c.Final?.Account == _Account).ToList();


            // Groups the filtered modified trust lines by the account GetAccount returns; two
            // modified lines for the same account form a group of two.
            var modifiedTrustLinesGroup = ModifiedRippleStates.GroupBy(c => c.Final.GetAccount())
                .ToList();

            var HistoryL = new List<ExchangeObject>();
            // If any account appears on more than one filtered modified trust line, this whole
            // block is skipped, leaving History, AccountChanges and BalanceChange null; for
            // example, one account whose USD and EUR lines both changed gives a group of two and
            // skips it.
            if (!modifiedTrustLinesGroup.Any(c => c.Count() > 1))
            {
              
                // Maps each account returned by GetAccount to all its modified and created trust
                // lines, built from the unfiltered arrays.
                var trustLines = new Dictionary<string, List<NodeInfo<LORippleState>>>();

                foreach (var tl in modifiedRippleStates)
                {
                    var account = tl.Final.GetAccount();

                    if (trustLines.ContainsKey(account)) trustLines[account].Add(tl);
                    else trustLines.Add(account, new() { tl });
                }

                foreach (var tl in createdRippleStates)
                {
                    // A created trust line has no Final state, so its account comes from New.
                    var account = tl.New!.GetAccount();

                    if (trustLines.ContainsKey(account)) trustLines[account].Add(tl);
                    else trustLines.Add(account, new() { tl });
                }

                // Sorted by account so that root-only accounts are appended below in a predictable
                // order.
                var accountRoots = modifiedAccountRoots
                    .OrderBy(c => c.Final.Account)
                    .ToArray()!;


                // Each account with trust line changes is paired with its modified account root,
                // or with null when its root was not modified.
                var changes = trustLines
                    .Select(c => new AccountChanges(c.Key, c.Value, modifiedAccountRoots.FirstOrDefault(f => f.Final!.Account == c.Key)))
                    .ToList();

                // Accounts whose only change was to their account root, such as fee or XRP
                // payments, are added with an empty trust line list.
                foreach (var n in accountRoots.Where(c => !changes.Any(a => a.Account == c.Final!.Account)).ToArray())
                    changes.Add(new AccountChanges(n.Final!.Account, Array.Empty<NodeInfo<LORippleState>>(), n));

                // The filter narrows only the exposed list; the initiator lookup and the trade
                // loops below still search all changes.
                AccountChanges = _Account == null ? changes : changes.Where(c => c.Account == _Account).ToList();

                // Finds the sender's entry; null when the sender had no trust line or account root
                // change, which turns off trade inference.
                var initiator = changes.FirstOrDefault(f=> f.Account == response.Transaction.Account);
                
                #region history

                // Trades are inferred only for OfferCreate transactions in which the sender's
                // entry has exactly one TokenState.
                if (initiator!=null && response.Transaction.TransactionType == TransactionType.OfferCreate && initiator.TokenState.Count == 1)
                {
                    // this is the one that wants
                    var buyer = initiator.Delta.FirstOrDefault(d => d.CurrencyValidName == "XRP");
                     
                    // this is the one that is selling
                    var seller = initiator.Delta.FirstOrDefault(d => d.CurrencyValidName != "XRP");

                    // if the initiator is buying XRP then the other trustlines are selling, else the other trust lines are buying
                    if (buyer.ValueAsXrp > 0)
                    {
                        // Each other account is treated as the buyer of the token the sender gave
                        // up, paying XRP for it.
                        foreach (var otherAccount in changes.Where(c => c.Account != initiator.Account))
                        {
                            // A counterparty needs at least two deltas to be recorded; accounts
                            // with fewer are skipped.
                            if (otherAccount.Delta.Count < 2) continue;
                            // With a filter set, pairs in which neither the sender nor this
                            // counterparty is the filter account are skipped.
                            if (_Account != null && initiator.Account != _Account && otherAccount.Account != _Account) continue;
                            var other = otherAccount.Delta.FirstOrDefault(d => d.CurrencyValidName == "XRP");
                            var sold = otherAccount.Delta.FirstOrDefault(d => d.CurrencyValidName != "XRP");
                            // With no token delta of its own, the counterparty's sold entry
                            // borrows the sender's token currency and issuer, or empty strings
                            // when the sender has none, and its value is left at the default.
                            if (sold == null)
                            {
                                sold = new()
                                {
                                    CurrencyCode = seller == null ? String.Empty : seller.CurrencyCode,
                                    Issuer = seller == null ? String.Empty : seller.Issuer,
                                };
                            }
                            // Amounts are absolute values and rate is XRP per token: an XRP delta
                            // of -100 and a token delta of 50 give counter_amount 100, base_amount
                            // 50 and rate 2; a zero token amount gives rate 0 instead of dividing.
                            var trade = new ExchangeObject()
                            {
                                seller = initiator.Account,
                                buyer = otherAccount.Account,

                                base_currency = sold.CurrencyCode,
                                base_issuer = sold.Issuer,
                                base_amount = Math.Abs((double)sold.ValueAsNumber),
                                counter_currency = other!.CurrencyCode,
                                counter_issuer = other.Issuer,
                                counter_amount = Math.Abs((double)other.ValueAsXrp!),
                                offer_sequence = response.Transaction.Sequence!.Value,
                                taker = response.Transaction.Account,
                                rate = sold.ValueAsNumber == 0 ? 0 : Math.Abs((double)(other.ValueAsXrp / sold.ValueAsNumber)!),

                                tx_hash = response.Transaction.Hash,
                                tx_type = response.Transaction.TransactionType.ToString(),
                                executed_time = response.Transaction.Date,
                            };
                            HistoryL.Add(trade);
                        }
                    }
                    else
                    {
                        // Mirror case where the sender did not gain XRP: each counterparty is
                        // recorded as the seller and the sender as the buyer.
                        foreach (var seller2 in changes.Where(c => c.Account != initiator.Account))
                        {
                            // Here the filter check comes before the delta count check; either
                            // order skips the same accounts.
                            if (_Account != null && initiator.Account != _Account && seller2.Account != _Account) continue;
                            if (seller2.Delta.Count < 2)
                                continue;
                            // Reuses the outer buyer variable for this counterparty's XRP delta,
                            // overwriting it on each pass.
                            buyer = seller2.Delta.FirstOrDefault(d => d.CurrencyValidName == "XRP");
                            var sold = seller2.Delta.FirstOrDefault(d => d.CurrencyValidName != "XRP");
                            
                            if (sold == null)
                            {
                                sold = new()
                                {
                                    CurrencyCode = seller == null ? String.Empty : seller.CurrencyCode,
                                    Issuer = seller == null ? String.Empty : seller.Issuer,
                                };
                            }
                            // The counter side uses the counterparty's XRP delta, with the same
                            // XRP-per-token rate and zero guard as the branch above.
                            var trade = new ExchangeObject()
                            {
                                seller = seller2.Account,
                                buyer = initiator.Account,

                                base_currency = sold.CurrencyCode,
                                base_issuer = sold.Issuer,
                                base_amount = Math.Abs((double)sold.ValueAsNumber),
                                counter_currency = buyer!.CurrencyCode,
                                counter_issuer = buyer.Issuer,
                                counter_amount = Math.Abs((double)buyer.ValueAsXrp!),
                                offer_sequence = response.Transaction.Sequence!.Value,
                                taker = response.Transaction.Account,
                                rate = 
                                sold.ValueAsNumber == 0 ? 0 : Math.Abs((double)(buyer.ValueAsXrp / sold.ValueAsNumber)!),

                                tx_hash = response.Transaction.Hash,
                                tx_type = response.Transaction.TransactionType.ToString(),
                                executed_time = response.Transaction.Date,
                            };
                            HistoryL.Add(trade);
                        }
                    }
                }
                #endregion
                // Assigned even when no trade was found, so non-OfferCreate transactions get an
                // empty list here.
                History = HistoryL;
                // Unfiltered, each modified trust line gives one record with the delta from
                // CalculateDelta; filtered, only lines whose low or high limit issuer is the
                // account are used, and null deltas are dropped.
                var balanceChanges = _Account == null
                    ? modifiedRippleStates.Select(c =>
                                          {

                                              var delta = c.CalculateDelta(); 
                                              // Each record stores both the double amounts and the
                                              // string values, so the string fields keep the
                                              // ledger's text without passing through the double
                                              // conversion.
                                              return new BalanceChangeData
                                              {


                                                  amount_change = (double)delta.ValueAsNumber,
                                                  ChangeType = ChangeTypeEnum.exchange,
                                                  currency = delta.CurrencyCode,
                                                  counterparty = delta.Issuer,
                                                  executed_time = response.Transaction.Date,
                                                  final_balance = c.Final!.Balance.ValueAsNumber,
                                                  tx_hash = response.Transaction.Hash,

                                                  amount_change_string = delta.Value,
                                                  final_balance_string = c.Final!.Balance.Value

                                              };
                                          })

                                          .ToList()
                    : modifiedRippleStates.Where(c => c.Final.LowLimit.Issuer == _Account || c.Final.HighLimit.Issuer == _Account).Select(c =>
                {


                    var delta = c.CalculateDelta();
                    // A line with no computed delta produces no record.
                    if (delta == null) return null;
                    return new BalanceChangeData
                    {


                        amount_change = (double)delta.ValueAsNumber,
                        ChangeType = ChangeTypeEnum.exchange,
                        currency = delta.CurrencyCode,
                        counterparty = delta.Issuer,
                        executed_time = response.Transaction.Date,
                        final_balance = c.Final!.Balance.ValueAsNumber,
                        tx_hash = response.Transaction.Hash,
                        amount_change_string = delta.Value,
                        final_balance_string = c.Final!.Balance.Value
                    };
                })
                    .Where(c => c != null).ToList();
                // Created trust lines take their final balance from New, since they have no Final
                // state.
                var createdBalanceChanges = _Account == null
                    ? createdRippleStates.Select(c =>
                {

                    var delta = c.CalculateDelta();

                    return new BalanceChangeData
                    {


                        amount_change = (double)delta.ValueAsNumber,
                        ChangeType = ChangeTypeEnum.exchange,
                        currency = delta.CurrencyCode,
                        counterparty = delta.Issuer,
                        executed_time = response.Transaction.Date,
                        final_balance = c.New!.Balance.ValueAsNumber,
                        tx_hash = response.Transaction.Hash,
                        amount_change_string = delta.Value,
                        final_balance_string = c.New!.Balance.Value
                    };
                })
                    .ToList()
                    : createdRippleStates.Where(c => c.New.LowLimit.Issuer == _Account || c.New.HighLimit.Issuer == _Account).Select(c =>
                {

                    var delta = c.CalculateDelta();
                    if (delta == null) return null;
                    return new BalanceChangeData
                    {


                        amount_change = (double)delta.ValueAsNumber,
                        ChangeType = ChangeTypeEnum.exchange,
                        currency = delta.CurrencyCode,
                        counterparty = delta.Issuer,
                        executed_time = response.Transaction.Date,
                        final_balance = c.New!.Balance.ValueAsNumber,
                        tx_hash = response.Transaction.Hash,
                        amount_change_string = delta.Value,
                        final_balance_string = c.New!.Balance.Value
                    };
                })
                    .Where(c => c != null).ToList();
                // Deleted trust lines report the balance held in their Final state.
                var deletedBalanceChanges = _Account == null
                    ? deletedRippleStates.Select(c =>
                {

                    var delta = c.CalculateDelta();

                    return new BalanceChangeData
                    {


                        amount_change = (double)delta.ValueAsNumber,
                        ChangeType = ChangeTypeEnum.exchange,
                        currency = delta.CurrencyCode,
                        counterparty = delta.Issuer,
                        executed_time = response.Transaction.Date,
                        final_balance = c.Final!.Balance.ValueAsNumber,
                        tx_hash = response.Transaction.Hash,
                        amount_change_string = delta.Value,
                        final_balance_string = c.Final!.Balance.Value
                    };
                })
                    .ToList()
                    : deletedRippleStates.Where(c => c.Final.LowLimit.Issuer == _Account || c.Final.HighLimit.Issuer == _Account).Select(c =>
                {

                    var delta = c.CalculateDelta();
                    if (delta == null) return null;
                    return new BalanceChangeData
                    {


                        amount_change = (double)delta.ValueAsNumber,
                        ChangeType = ChangeTypeEnum.exchange,
                        currency = delta.CurrencyCode,
                        counterparty = delta.Issuer,
                        executed_time = response.Transaction.Date,
                        final_balance = c.Final!.Balance.ValueAsNumber,
                        tx_hash = response.Transaction.Hash,
                        amount_change_string = delta.Value,
                        final_balance_string = c.Final!.Balance.Value
                    };
                })
                    .Where(c => c != null).ToList();

                // Created and deleted records follow the modified ones in a single list.
                balanceChanges.AddRange(createdBalanceChanges!);
                balanceChanges.AddRange(deletedBalanceChanges!);
                // BalanceChange is set only inside this block, so it stays null when the block is
                // skipped.
                BalanceChange = balanceChanges;
            }
        }


        /// <summary>
        /// Same bucketing and trade inference for a TransactionSummary, with three differences: no
        /// check for accounts on several modified trust lines, no deleted trust lines, and balance
        /// records only from modified trust lines, without the string fields.
        /// </summary>
        void Initialize(TransactionSummary response)
        {
            var affectedNodes = response.Meta.AffectedNodes;
            // An early return here also leaves every list property null.
            if (affectedNodes == null || affectedNodes.Count == 0) return;
            var createdOffers = affectedNodes.Where(c => c.CreatedNode != null && c.CreatedNode.LedgerEntryType == LedgerEntryType.Offer)
                .Select(c => new NodeInfo<LOOffer>(c.CreatedNode))
                .ToList();
            if (_Account != null) createdOffers = createdOffers.Where(c => c.New?.Account == _Account).ToList();
            CreatedOffers = createdOffers;

            var deletedOffers = affectedNodes.Where(c => c.DeletedNode != null && c.DeletedNode.LedgerEntryType == LedgerEntryType.Offer)
                .Select(c => new NodeInfo<LOOffer>(c.DeletedNode))
                .ToList();
            if (_Account != null) deletedOffers = deletedOffers.Where(c => c.Final?.Account == _Account).ToList();
            DeletedOffers = deletedOffers;

            var modifiedAccountRoots = affectedNodes.Where(c => c.ModifiedNode is { Final: not null } && c.ModifiedNode.LedgerEntryType == LedgerEntryType.AccountRoot)
                .Select(c => new NodeInfo<LOAccountRoot>(c.ModifiedNode)).ToArray();

            ModifiedAccountRoots = _Account == null ? modifiedAccountRoots.ToList() : modifiedAccountRoots.Where(c => c.Final?.Account == _Account).ToList();

            var modifiedRippleStates = affectedNodes.Where(c => c.ModifiedNode is { Final: not null } && c.ModifiedNode.LedgerEntryType == LedgerEntryType.RippleState)
                .Select(c => new NodeInfo<LORippleState>(c.ModifiedNode)).ToArray();
             

            var createdRippleStates = affectedNodes.Where(c => c.CreatedNode != null && c.CreatedNode.LedgerEntryType == LedgerEntryType.RippleState)
                .Select(c => new NodeInfo<LORippleState>(c.CreatedNode)).ToArray();
            

            var modifiedOffers = affectedNodes.Where(c => c.ModifiedNode is { Final: not null } && c.ModifiedNode.LedgerEntryType == LedgerEntryType.Offer)
                .Select(c => new NodeInfo<LOOffer>(c.ModifiedNode)).ToArray();

            ModifiedRippleStates = _Account == null ? modifiedRippleStates.ToList() : modifiedRippleStates.Where(c => c.Final?.LowLimit.Issuer == _Account || c.Final?.HighLimit.Issuer == _Account).ToList();
            CreatedRippleStates = _Account == null ? createdRippleStates.ToList() : createdRippleStates.Where(c => c.New?.LowLimit.Issuer == _Account || c.New?.HighLimit.Issuer == _Account).ToList();
            ModifiedOffers = _Account == null ? modifiedOffers.ToList() : modifiedOffers.Where(c => c.Final?.Account == _Account).ToList();


            // In this overload History is always assigned once affected nodes exist, because
            // nothing gates the block below.
            var HistoryL = new List<ExchangeObject>();
          
             
             
             
                
                // Same account-to-trust-lines map as the stream path, built from the unfiltered
                // arrays.
                var trustLines = new Dictionary<string, List<NodeInfo<LORippleState>>>();

                foreach (var tl in modifiedRippleStates)
                {
                    var account = tl.Final.GetAccount();

                    if (trustLines.ContainsKey(account)) trustLines[account].Add(tl);
                    else trustLines.Add(account, new() { tl });
                }

                foreach (var tl in createdRippleStates)
                {
                    // Created trust lines are keyed through New, as they carry no Final state.
                    var account = tl.New!.GetAccount();

                    if (trustLines.ContainsKey(account)) trustLines[account].Add(tl);
                    else trustLines.Add(account, new() { tl });
                }

                var accountRoots = modifiedAccountRoots
                    .OrderBy(c => c.Final.Account)
                    .ToArray()!;


                // Pairs each account with its modified account root, or null when that root did
                // not change.
                var changes = trustLines
                    .Select(c => new AccountChanges(c.Key, c.Value, modifiedAccountRoots.FirstOrDefault(f => f.Final!.Account == c.Key)))
                    .ToList();

                foreach (var n in accountRoots.Where(c => !changes.Any(a => a.Account == c.Final!.Account)).ToArray())
                    changes.Add(new AccountChanges(n.Final!.Account, Array.Empty<NodeInfo<LORippleState>>(), n));

                AccountChanges = _Account == null ? changes : changes.Where(c => c.Account == _Account).ToList();

                // Looked up in the unfiltered changes, so the sender is found even when the filter
                // account is someone else.
                var initiator = changes.FirstOrDefault(f=> f.Account == response.Transaction.Account);
                
                #region history

                // Trade inference follows the stream path: OfferCreate with exactly one TokenState
                // entry for the sender.
                if (initiator!=null && response.Transaction.TransactionType == TransactionType.OfferCreate && initiator.TokenState.Count == 1)
                {
                    // this is the one that wants
                    var buyer = initiator.Delta.FirstOrDefault(d => d.CurrencyValidName == "XRP");
                     
                    // this is the one that is selling
                    var seller = initiator.Delta.FirstOrDefault(d => d.CurrencyValidName != "XRP");

                    // if the initiator is buying XRP then the other trustlines are selling, else the other trust lines are buying
                    if (buyer.ValueAsXrp > 0)
                    {
                        // The sender gained XRP, so each other account is recorded as the buyer of
                        // the sender's token.
                        foreach (var otherAccount in changes.Where(c => c.Account != initiator.Account))
                        {
                            if (otherAccount.Delta.Count < 2) continue;
                            if (_Account != null && initiator.Account != _Account && otherAccount.Account != _Account) continue;
                            var other = otherAccount.Delta.FirstOrDefault(d => d.CurrencyValidName == "XRP");
                            var sold = otherAccount.Delta.FirstOrDefault(d => d.CurrencyValidName != "XRP");
                            // A counterparty without a token delta borrows the sender's currency
                            // and issuer, with a default value.
                            if (sold == null)
                            {
                                sold = new()
                                {
                                    CurrencyCode = seller == null ? String.Empty : seller.CurrencyCode,
                                    Issuer = seller == null ? String.Empty : seller.Issuer,
                                };
                            }
                            // Same record layout and XRP-per-token rate as the stream path,
                            // including rate 0 when the token amount is zero.
                            var trade = new ExchangeObject()
                            {
                                seller = initiator.Account,
                                buyer = otherAccount.Account,

                                base_currency = sold.CurrencyCode,
                                base_issuer = sold.Issuer,
                                base_amount = Math.Abs((double)sold.ValueAsNumber),
                                counter_currency = other!.CurrencyCode,
                                counter_issuer = other.Issuer,
                                counter_amount = Math.Abs((double)other.ValueAsXrp!),
                                offer_sequence = response.Transaction.Sequence!.Value,
                                taker = response.Transaction.Account,
                                rate = sold.ValueAsNumber == 0 ? 0 : Math.Abs((double)(other.ValueAsXrp / sold.ValueAsNumber)!),

                                tx_hash = response.Transaction.Hash,
                                tx_type = response.Transaction.TransactionType.ToString(),
                                executed_time = response.Transaction.Date,
                            };
                            HistoryL.Add(trade);
                        }
                    }
                    else
                    {
                        // The sender did not gain XRP, so each other account is recorded as the
                        // seller.
                        foreach (var seller2 in changes.Where(c => c.Account != initiator.Account))
                        {
                            if (_Account != null && initiator.Account != _Account && seller2.Account != _Account) continue;
                            if (seller2.Delta.Count < 2)
                                continue;
                            // The outer buyer variable is overwritten with this counterparty's XRP
                            // delta.
                            buyer = seller2.Delta.FirstOrDefault(d => d.CurrencyValidName == "XRP");
                            var sold = seller2.Delta.FirstOrDefault(d => d.CurrencyValidName != "XRP");
                            
                            if (sold == null)
                            {
                                sold = new()
                                {
                                    CurrencyCode = seller == null ? String.Empty : seller.CurrencyCode,
                                    Issuer = seller == null ? String.Empty : seller.Issuer,
                                };
                            }
                            var trade = new ExchangeObject()
                            {
                                seller = seller2.Account,
                                buyer = initiator.Account,

                                base_currency = sold.CurrencyCode,
                                base_issuer = sold.Issuer,
                                base_amount = Math.Abs((double)sold.ValueAsNumber),
                                counter_currency = buyer!.CurrencyCode,
                                counter_issuer = buyer.Issuer,
                                counter_amount = Math.Abs((double)buyer.ValueAsXrp!),
                                offer_sequence = response.Transaction.Sequence!.Value,
                                taker = response.Transaction.Account,
                                rate = 
                                sold.ValueAsNumber == 0 ? 0 : Math.Abs((double)(buyer.ValueAsXrp / sold.ValueAsNumber)!),

                                tx_hash = response.Transaction.Hash,
                                tx_type = response.Transaction.TransactionType.ToString(),
                                executed_time = response.Transaction.Date,
                            };
                            HistoryL.Add(trade);
                        }
                    }
                }
                #endregion
                History = HistoryL;
                // Only modified trust lines become balance records here, and the string amount
                // fields are left unset.
                BalanceChange = _Account == null
                    ? modifiedRippleStates.Select(c =>
                                          {

                                              var delta = c.CalculateDelta(); 
                                              return new BalanceChangeData
                                              {


                                                  amount_change = (double)delta.ValueAsNumber,
                                                  ChangeType = ChangeTypeEnum.exchange,
                                                  currency = delta.CurrencyCode,
                                                  counterparty = delta.Issuer,
                                                  executed_time = response.Transaction.Date,
                                                  final_balance = c.Final!.Balance.ValueAsNumber,
                                                  tx_hash = response.Transaction.Hash,
                                              };
                                          })

                                          .ToList()
                    : modifiedRippleStates.Where(c => c.Final.LowLimit.Issuer == _Account || c.Final.HighLimit.Issuer == _Account).Select(c =>
                {


                    var delta = c.CalculateDelta();
                    // Null deltas are dropped only in the filtered branch.
                    if (delta == null) return null;
                    return new BalanceChangeData
                    {


                        amount_change = (double)delta.ValueAsNumber,
                        ChangeType = ChangeTypeEnum.exchange,
                        currency = delta.CurrencyCode,
                        counterparty = delta.Issuer,
                        executed_time = response.Transaction.Date,
                        final_balance = c.Final!.Balance.ValueAsNumber,
                        tx_hash = response.Transaction.Hash,
                    };

                })
                    .Where(c => c != null).ToList();
            
              
        }
    }
}
