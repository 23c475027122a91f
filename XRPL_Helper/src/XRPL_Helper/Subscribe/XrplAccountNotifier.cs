/*
 * Turns transaction stream messages into events for one watched account, given as a string.
 * OnTransaction is the entry point and runs in four stages. It drops a message when no account is
 * set or the metadata does not mention the account, and raises the raw-transaction event for
 * validated messages. It then walks the affected ledger nodes to raise created, deleted and
 * modified entry events, and hands the stream to ParseMetaData for history and balance summaries.
 * Last, it switches on the transaction type to send a readable text message and a typed event. The
 * account string is the only state the stages share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using XRPL.DataRippleService.Exchanges;
using XRPL_Helper.Extensions;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Enums;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Subscriptions;
using Wallet.Ex.XRPL.Models.Transactions;
using Wallet.Ex.XRPL.Subscribe;

namespace XRPL_Helper.Subscribe
{
    /// <summary>
    /// Subscribers attach to the public events; every event is raised synchronously from inside
    /// OnTransaction, so handlers run on the caller's thread before the returned completed task is
    /// observed.
    /// </summary>
    public class XrplAccountNotifier
    {
        /// <summary>
        /// Backing field for the lazily created shared notifier behind Instance.
        /// </summary>
        private static XrplAccountNotifier? _instance;
        /// <summary>
        /// The watched account: every filter in OnTransaction compares against this string, and a
        /// null value makes OnTransaction ignore all input.
        /// </summary>
        private string _Account;
        /// <summary>
        /// The shared instance is built with the parameterless constructor, so it has no account
        /// and ignores every message until SetAccount is called on it.
        /// </summary>
        public static XrplAccountNotifier Instance => _instance ??= new XrplAccountNotifier();
        public event OnTransactionStreamResponse OnNewTransaction;
        public event OnOfferCancelResponse OnOfferCancel;
        public event OnOfferCancelInCreateResponse OnOfferCancelInCreate;
        public event OnOfferCreateResponse OnOfferCreate;
        public event OnOfferFilledResponse OnOfferFilled;
        public event OnOfferPartialFilledResponse OnOfferPartialFilled;
        public event OnAccountRootChanged OnAccountRoot;
        public event OnRippleStateChanged OnRippleState;
        public event OnPaymentResponse OnPaymentReceived;
        public event OnPaymentResponse OnPaymentSent;
        public event OnTrustSetResponse OnTrustSet;
        public event OnTrustSetResponse OnTrustDelete;
        public event OnAddNewTrustLineResponse OnAddNewTrustLine;
        public event OnRemoveTrustLineResponse OnRemoveTrustLine;
        public event OnHistoryChanged OnHistory;
        public event OnBalanceChanged OnBalance;
        public event OnMessageReceived OnMessage;
        public event OnNFTokenAcceptOffer OnNFTokenAcceptOffer;
        public event OnNFTokenBurn OnNFTokenBurn;
        public event OnNFTokenCancelOffer OnNFTokenCancelOffer;
        public event OnNFTokenCreateOffer OnNFTokenCreateOffer;
        public event OnNFTokenMint OnNFTokenMint;
        public event OnNftPageCreated OnNftPageCreated;
        public event OnNftPageDeleted OnNftPageDeleted;
        public event OnAccountCreateNftOffer OnAccountCreateNftOffer;
        public event OnAccountDeleteNftOffer OnAccountDeleteNftOffer;
        public event OnTicketCreate OnTicketCreate;
        public event OnTicketRemove OnTicketRemove;

        /// <summary>
        /// Leaves the account null; SetAccount must be called before any event can fire.
        /// </summary>
        public XrplAccountNotifier()
        {
        }

        public XrplAccountNotifier(string account)
        {
            this._Account = account;
        }

        /// <summary>
        /// Replaces the watched account; later OnTransaction calls filter by the new value, and
        /// subscribers stay attached.
        /// </summary>
        public void SetAccount(string account)
        {
            this._Account = account;
        }

        /// <summary>
        /// Detaches every subscriber by nulling all of the events; the account is kept, so the
        /// instance can be subscribed to again and reused.
        /// </summary>
        public void Dispose()
        {
            this.OnNewTransaction = null;
            this.OnOfferCancel = null;
            this.OnOfferCancelInCreate = null;
            this.OnOfferCreate = null;
            this.OnOfferFilled = null;
            this.OnOfferPartialFilled = null;
            this.OnAccountRoot = null;
            this.OnRippleState = null;
            this.OnPaymentReceived = null;
            this.OnPaymentSent = null;
            this.OnTrustSet = null;
            this.OnTrustDelete = null;
            this.OnRemoveTrustLine = null;
            this.OnAddNewTrustLine = null;
            this.OnHistory = null;
            this.OnBalance = null;
            this.OnMessage = null;
            this.OnNFTokenAcceptOffer = null;
            this.OnNFTokenBurn = null;
            this.OnNFTokenCancelOffer = null;
            this.OnNFTokenCreateOffer = null;
            this.OnNFTokenMint = null;
            this.OnNftPageCreated = null;
            this.OnNftPageDeleted = null;
            this.OnTicketCreate = null;
            this.OnTicketRemove = null;
            this.OnAccountCreateNftOffer = null;
            this.OnAccountDeleteNftOffer = null;
        }

        /// <summary>
        /// Filters by account, raises node-level events, then history and balance summaries, then
        /// transaction-type events, in that order, so a handler of a later event can rely on
        /// earlier handlers having already run for the same message.
        /// </summary>
        public Task OnTransaction(TransactionStream Response)
        {
            // Without an account there is nothing to match, so the message is dropped before the
            // metadata is touched.
            if (this._Account == null)
                return Task.CompletedTask;

            // A coarse match: the account must appear anywhere in the serialized metadata, for
            // example as a sender, destination, owner or trust line party. Unrelated traffic is
            // cut off here before any parsing.
            if (!Response.Meta.Serialize().Contains(this._Account))
                return Task.CompletedTask;

            // Only validated messages reach subscribers of the raw transaction event; an
            // unvalidated one stops at the next check and raises nothing.
            if (Response.Validated)
                this.OnNewTransaction?.Invoke(Response);

            if (!Response.Validated)
                return Task.CompletedTask;

            // Each affected node may carry a created, deleted or modified entry; the three are
            // checked independently, and each is raised only if its own serialized form mentions
            // the account.
            foreach (AffectedNode affectedNode in Response.Meta!.AffectedNodes)
            {
                NodeInfo? createdNode = affectedNode.CreatedNode;
                if (createdNode != null && createdNode.Serialize().Contains(this._Account))
                {
                    switch (createdNode.LedgerEntryType)
                    {
                        // The text match can hit on any field, so NFT offers are narrowed further
                        // to those the account owns or is the destination of. The cast is assumed
                        // to succeed for this entry type, because the null-forgiving access
                        // dereferences it.
                        case LedgerEntryType.NFTokenOffer:
                            LONFTokenOffer? nftOffer = createdNode.New as LONFTokenOffer;
                            if (nftOffer!.Owner == this._Account || nftOffer.Destination == this._Account)
                            {
                                this.OnAccountCreateNftOffer?.Invoke(nftOffer);
                            }
                            break;
                        case LedgerEntryType.NFTokenPage:
                            // Created entries are read from New, the entry's full contents after
                            // creation.
                            this.OnNftPageCreated?.Invoke(createdNode.New as LONFTokenPage);
                            break;
                        case LedgerEntryType.AccountRoot:
                            this.OnAccountRoot?.Invoke(createdNode.New as LOAccountRoot);
                            break;
                        case LedgerEntryType.Offer:
                            this.OnOfferCreate?.Invoke(createdNode.New as LOOffer);
                            break;
                        // A new trust line raises both the general trust line event and the add
                        // event with the same object, so a handler subscribed to both sees it
                        // twice.
                        case LedgerEntryType.RippleState:
                            this.OnRippleState?.Invoke(createdNode.New as LORippleState);
                            this.OnAddNewTrustLine?.Invoke(createdNode.New as LORippleState);
                            break;
                    }
                }

                NodeInfo? deletedNode = affectedNode.DeletedNode;
                if (deletedNode != null && deletedNode.Serialize().Contains(this._Account))
                {
                    switch (deletedNode.LedgerEntryType)
                    {
                        case LedgerEntryType.NFTokenOffer:
                            // Deleted entries are read from Final, the state just before removal;
                            // the same owner or destination narrowing as for created offers
                            // applies.
                            LONFTokenOffer? nftOffer = deletedNode.Final as LONFTokenOffer;
                            if (nftOffer!.Owner == this._Account || nftOffer.Destination == this._Account)
                            {
                                this.OnAccountDeleteNftOffer?.Invoke(nftOffer);
                            }
                            break;
                        case LedgerEntryType.NFTokenPage:
                            this.OnNftPageDeleted?.Invoke(deletedNode.Final as LONFTokenPage);
                            break;
                        case LedgerEntryType.AccountRoot:
                            this.OnAccountRoot?.Invoke(deletedNode.Final as LOAccountRoot);
                            break;
                        case LedgerEntryType.Offer:
                            // A deleted offer with no Previous fields is sent to the
                            // cancel-in-create event, and one with Previous fields to the filled
                            // event. For example, a node whose Previous is null raises only
                            // OnOfferCancelInCreate.
                            if (deletedNode.Previous == null)
                            {
                                this.OnOfferCancelInCreate?.Invoke(deletedNode.Final as LOOffer);
                            }
                            else
                            {
                                this.OnOfferFilled?.Invoke(deletedNode.Final as LOOffer);
                            }

                            break;
                        case LedgerEntryType.RippleState:
                            // A removed trust line raises both the general trust line event and
                            // the remove event with the same final state.
                            this.OnRippleState?.Invoke(deletedNode.Final as LORippleState);
                            this.OnRemoveTrustLine?.Invoke(deletedNode.Final as LORippleState);
                            break;
                    }
                }

                NodeInfo? modifiedNode = affectedNode.ModifiedNode;
                if (modifiedNode != null && modifiedNode.Serialize().Contains(this._Account))
                {
                    // Only account roots, offers and trust lines are raised for modified entries;
                    // a modified NFT offer or NFT page is left to the per-transaction handling
                    // below.
                    switch (modifiedNode.LedgerEntryType)
                    {
                        case LedgerEntryType.AccountRoot:
                            this.OnAccountRoot?.Invoke(modifiedNode.Final as LOAccountRoot);
                            break;
                        case LedgerEntryType.Offer:
                            // A modified offer that is still on the ledger is reported as
                            // partially filled, carrying its final remaining amounts.
                            this.OnOfferPartialFilled?.Invoke(modifiedNode.Final as LOOffer);
                            break;
                        case LedgerEntryType.RippleState:
                            this.OnRippleState?.Invoke(modifiedNode.Final as LORippleState);
                            break;
                    }
                }
            }

            // Summaries are computed and raised synchronously inside the call; its returned task
            // is not awaited because it is already complete.
            this.ParseMetaData(Response, this._Account);
            // A transaction sent by the account that consumes a ticket raises the remove event
            // with that ticket's sequence. This runs before the result code is checked, so it
            // fires whatever the result.
            uint? ticketSequence = Response.Transaction.TicketSequence;
            if (ticketSequence.HasValue && Response.Transaction.Account == this._Account)
            {
                this.OnTicketRemove?.Invoke(ticketSequence.Value);
            }

            switch (Response.Transaction)
            {
                // These types produce no message or typed event; any offer or account changes they
                // cause reach listeners only through the node loop above.
                case AMMCreateResponse _:
                case AMMDeleteResponse _:
                case AMMDepositResponse _:
                case AMMWithdrawResponse _:
                    break;
                case TicketCreateResponse ticketCreateResponse:
                    // Tickets are reported only to the account that created them; a failed result
                    // is passed on as its raw result code text.
                    if (Response.Transaction.Account != this._Account)
                        break;
                    if (Response.Meta!.TransactionResult != "tesSUCCESS")
                    {
                        this.OnMessage?.Invoke(Response.Meta.TransactionResult);
                        break;
                    }

                    // For example, a TicketCount of 3 gives "Success to create 3 Tickets".
                    string ticketsMessage = string.Format("Success to create {0} Tickets",
                            ticketCreateResponse.TicketCount);
                    this.OnMessage?.Invoke(ticketsMessage);
                    this.OnTicketCreate?.Invoke(ticketCreateResponse);
                    break;
                case NFTokenAcceptOfferResponse acceptOfferResponse:
                    // Accepts are not narrowed by sender here: any accept whose metadata mentioned
                    // the account in the first check gets this far.
                    if (Response.Meta!.TransactionResult != "tesSUCCESS")
                    {
                        this.OnMessage?.Invoke(Response.Meta.TransactionResult);
                        break;
                    }

                    string acceptMessage = "Accepted NFT offer:";
                    if (acceptOfferResponse.NFTokenSellOffer != null)
                    {
                        // Shortens the offer ID to its first and last eight characters; a
                        // 64-character index becomes 8 + 3 + 8 = 19 characters. The ID is assumed
                        // to have at least eight characters, since Substring would otherwise
                        // throw. The sell offer takes precedence when both offers are present.
                        acceptMessage = acceptMessage + " " + acceptOfferResponse.NFTokenSellOffer.Substring(0, 8) + "..." +
                                acceptOfferResponse.NFTokenSellOffer.Substring(acceptOfferResponse.NFTokenSellOffer.Length - 8);
                    }
                    else if (acceptOfferResponse.NFTokenBuyOffer != null)
                    {
                        acceptMessage = acceptMessage + " " + acceptOfferResponse.NFTokenBuyOffer.Substring(0, 8) + "..." +
                               acceptOfferResponse.NFTokenBuyOffer.Substring(acceptOfferResponse.NFTokenBuyOffer.Length - 8);
                    }

                    if (acceptOfferResponse.NFTokenBrokerFee != null)
                        acceptMessage = acceptMessage + Environment.NewLine + "Broker Fee: " + acceptOfferResponse.NFTokenBrokerFee;
                    this.OnMessage?.Invoke(acceptMessage);
                    NFTokenAcceptOfferValue nftokenOfferChanged = new NFTokenAcceptOfferValue();
                    // The first deleted NFT offer node is taken as the accepted offer, and its
                    // ledger index is copied onto the offer object, whose own Index is not filled
                    // from Final.
                    NodeInfo? acceptedOfferNode = Response.Meta!.AffectedNodes
                        .FirstOrDefault(c => c.DeletedNode != null && c.DeletedNode.LedgerEntryType == LedgerEntryType.NFTokenOffer)
                        ?.DeletedNode;
                    LONFTokenOffer? offer = acceptedOfferNode?.Final as LONFTokenOffer;
                    if (offer != null)
                        offer.Index = acceptedOfferNode?.LedgerIndex;
                    nftokenOfferChanged.Offer = offer;
                    // Both queries are lazy and are evaluated only when enumerated in the loops
                    // below.
                    IEnumerable<AffectedNode> createdPages = Response.Meta.AffectedNodes.Where(c => c.CreatedNode != null && c.CreatedNode.LedgerEntryType == LedgerEntryType.NFTokenPage);
                    IEnumerable<AffectedNode> modifiedPages = Response.Meta.AffectedNodes.Where(c => c.ModifiedNode != null && c.ModifiedNode.LedgerEntryType == LedgerEntryType.NFTokenPage);
                    // Finds the token in the pages that hold it after the transfer. Newly created
                    // pages are searched first, and the first page containing the offer's
                    // NFTokenID wins.
                    foreach (AffectedNode affectedNode in createdPages)
                    {
                        LONFTokenPage? final = affectedNode.CreatedNode!.New as LONFTokenPage;
                        NFToken? nftoken = final?.NFTokens.FirstOrDefault(f => f.NFTokenID == offer?.NFTokenID);
                        if (nftoken != null)
                        {
                            nftokenOfferChanged.Nft = nftoken;
                            break;
                        }
                    }

                    // Modified pages are searched only when no created page held the token; if
                    // neither has it, Nft stays null in the event value.
                    if (nftokenOfferChanged.Nft == null)
                    {
                        foreach (AffectedNode affectedNode in modifiedPages)
                        {
                            LONFTokenPage? final = affectedNode.ModifiedNode!.Final as LONFTokenPage;
                            NFToken? nftoken = final?.NFTokens.FirstOrDefault(f => f.NFTokenID == offer?.NFTokenID);
                            if (nftoken != null)
                            {
                                nftokenOfferChanged.Nft = nftoken;
                                break;
                            }
                        }
                    }

                    nftokenOfferChanged.Response = acceptOfferResponse;
                    this.OnNFTokenAcceptOffer?.Invoke(nftokenOfferChanged);
                    break;
                case NFTokenBurnResponse nftokenBurnResponse:
                    // Burns are reported when the account either sent the transaction or owns the
                    // burned token.
                    if (Response.Transaction.Account != this._Account && nftokenBurnResponse.Owner != this._Account)
                        break;
                    if (Response.Meta!.TransactionResult != "tesSUCCESS")
                    {
                        this.OnMessage?.Invoke(Response.Meta.TransactionResult);
                        break;
                    }

                    // Uses the same eight-characters-each-side shortening as accepted offers, with
                    // the same minimum-length assumption.
                    this.OnMessage?.Invoke("Burn NFT: " + nftokenBurnResponse.NFTokenID.Substring(0, 8) + "..." +
                            nftokenBurnResponse.NFTokenID.Substring(nftokenBurnResponse.NFTokenID.Length - 8));

                    this.OnNFTokenBurn?.Invoke(nftokenBurnResponse);
                    break;
                case NFTokenCancelOfferResponse cancelOfferResponse:
                    // This case alone checks the result with a prefix match, while the others
                    // compare for exact equality.
                    if (!Response.Meta!.TransactionResult.StartsWith("tesSUCCESS"))
                    {
                        this.OnMessage?.Invoke(Response.Meta.TransactionResult);
                        break;
                    }

                    // One message per cancelled offer ID, followed by one that carries the
                    // transaction's Sequence. The offer list is assumed non-null.
                    foreach (string nftokenOffer in cancelOfferResponse.NFTokenOffers!)
                    {
                        this.OnMessage?.Invoke("Cancel NFT offer: " + nftokenOffer);
                    }

                    this.OnMessage?.Invoke("Cancel NFT offer: " + string.Format("{0}", cancelOfferResponse.Sequence));

                    this.OnNFTokenCancelOffer?.Invoke(cancelOfferResponse);
                    break;
                case NFTokenCreateOfferResponse createOfferResponse:
                    // The offer is reported when the account sent it, owns the token it names, or
                    // is its destination.
                    if (createOfferResponse.Account != this._Account &&
                        createOfferResponse.Owner != this._Account &&
                        createOfferResponse.Destination != this._Account)
                        break;
                    if (Response.Meta!.TransactionResult != "tesSUCCESS")
                    {
                        this.OnMessage?.Invoke(Response.Meta.TransactionResult);
                        break;
                    }

                    // Builds a multi-line message: the shortened token ID, then Amount,
                    // Destination and Expiration lines, each only when present.
                    string message = "Created NFT offer: " + createOfferResponse.NFTokenID.GetShortString(8);
                    if (createOfferResponse.Amount != null)
                        message = message + Environment.NewLine + "Amount: " + createOfferResponse.Amount;
                    if (createOfferResponse.Destination.IsNotNullOrWhiteSpace())
                        message = message + Environment.NewLine + "Destination: " + createOfferResponse.Destination;
                    if (createOfferResponse.Expiration.HasValue)
                        message = message + Environment.NewLine + "Expiration: " + createOfferResponse.Expiration;
                    IEnumerable<AffectedNode> createdNodes = Response.Meta.AffectedNodes.Where(c => c.CreatedNode != null);
                    // The new offer's ledger node is looked up among created nodes first, with
                    // modified nodes as the fallback. At least one must exist, because its
                    // LedgerIndex is read without a null check.
                    NodeInfo? offerNode = createdNodes.Select(c => c.CreatedNode).FirstOrDefault(c => c.LedgerEntryType == LedgerEntryType.NFTokenOffer);
                    if (offerNode == null)
                    {
                        IEnumerable<AffectedNode> modifiedNodes = Response.Meta.AffectedNodes.Where(c => c.ModifiedNode != null);
                        offerNode = modifiedNodes.Select(c => c.ModifiedNode).FirstOrDefault(c => c.LedgerEntryType == LedgerEntryType.NFTokenOffer);
                    }

                    // Only the sell flag is carried over, as 1 for a sell offer and 0 otherwise;
                    // any other flag bits in the request are dropped from the built offer.
                    bool isSellOffer = createOfferResponse.Flags.HasValue &&
                                createOfferResponse.Flags.Value.HasFlag(NFTokenCreateOfferFlags.tfSellNFToken);
                    // Assembles the offer from the request fields, since the event payload is
                    // built here rather than read from ledger metadata. The sender becomes the
                    // Owner.
                    LONFTokenOffer nftokenObject = new LONFTokenOffer();
                    nftokenObject.Amount = createOfferResponse.Amount;
                    nftokenObject.Destination = createOfferResponse.Destination;
                    nftokenObject.Expiration = createOfferResponse.Expiration;
                    nftokenObject.Flags = (uint)(isSellOffer ? 1 : 0);
                    nftokenObject.Owner = createOfferResponse.Account;
                    nftokenObject.NFTokenID = createOfferResponse.NFTokenID;
                    nftokenObject.Index = offerNode!.LedgerIndex;
                    this.OnMessage?.Invoke(message);
                    this.OnNFTokenCreateOffer?.Invoke(nftokenObject);
                    break;
                case NFTokenMintResponse nftokenMintResponse:
                    // Mints sent by this account or on behalf of this account as issuer are
                    // reported.
                    if (Response.Transaction.Account != this._Account && nftokenMintResponse.Issuer != this._Account)
                        break;
                    // A mint's event carries the NFT page the token landed in, not the mint
                    // request itself.
                    this.MintNFTPageParse(Response);
                    break;
                case OfferCreateResponse _:
                case OfferCancelResponse _:
                    break;
                // Payments are reported only when the account is the sender or the destination;
                // failed results become a message carrying the result code.
                case PaymentResponse paymentResponse:
                    if (Response.Transaction.Account != this._Account && paymentResponse.Destination != this._Account)
                        break;
                    if (Response.Meta!.TransactionResult != "tesSUCCESS")
                    {
                        this.OnMessage?.Invoke(Response.Meta.TransactionResult);
                        break;
                    }

                    // The partially delivered amount, when present, is preferred over the actually
                    // delivered amount, so the reported figure is what arrived rather than what
                    // was requested.
                    Currency? deliveredAmount = Response.Meta!.PartialDeliveredAmount ?? Response.Meta.ActuallyDeliveredAmount;
                    // A payment sent to itself counts as received only, because the destination is
                    // checked first.
                    if (paymentResponse.Destination == this._Account)
                    {
                        // For example, "Received Currency: <amount>", a newline, "From <sender>",
                        // then the memo on its own line if there is one.
                        string receivedMessage = string.Format("Received Currency: {0}", deliveredAmount) +
                                Environment.NewLine + "From " + paymentResponse.Account +
                                memoSuffix();
                        this.OnMessage?.Invoke(receivedMessage);
                        this.OnPaymentReceived?.Invoke(deliveredAmount);
                    }
                    else
                    {
                        // Reached only when the account is not the destination; the sender check
                        // repeats the earlier filter before reporting a sent payment.
                        if (!(paymentResponse.Account == this._Account))
                            break;
                        string sentMessage = string.Format("Sent Currency: {0}", deliveredAmount) +
                                Environment.NewLine + "To " + paymentResponse.Destination +
                                memoSuffix();
                        this.OnMessage?.Invoke(sentMessage);
                        this.OnPaymentSent?.Invoke(deliveredAmount);
                    }

                    break;
                case TrustSetResponse trustSetResponse:
                    // Trust sets are reported when the account sent them or is the issuer named in
                    // the limit. A failed result becomes a result-code message only.
                    if (Response.Transaction.Account == this._Account || trustSetResponse.LimitAmount.Issuer == this._Account)
                    {
                        if (Response.Meta!.TransactionResult != "tesSUCCESS")
                        {
                            this.OnMessage?.Invoke(Response.Meta.TransactionResult);
                        }
                        else if (trustSetResponse.LimitAmount.ValueAsNumber == 0.0M)
                        {
                            string deletedMessage = "Trustline Deleted: " + string.Format("{0}", trustSetResponse.LimitAmount);
                            this.OnMessage?.Invoke(deletedMessage);
                            this.OnTrustDelete?.Invoke(trustSetResponse);
                        }
                        else
                        {
                            string setMessage = "Trustline SET " + string.Format("{0}", trustSetResponse.LimitAmount);
                            this.OnMessage?.Invoke(setMessage);
                            this.OnTrustSet?.Invoke(trustSetResponse);
                        }
                    }

                    break;
            }

            // Builds the memo line appended to payment messages: a newline plus the memo when it
            // has non-whitespace text, otherwise an empty string.
            string memoSuffix()
            {
                return Response.Transaction.MemoValue.IsNotNullOrWhiteSpace()
                    ? "\n" + Response.Transaction.MemoValue
                    : string.Empty;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Raises the mint event with the first created NFT page, or with the first modified page
        /// when none was created. Unvalidated streams and metadata with no page raise nothing.
        /// </summary>
        private void MintNFTPageParse(TransactionStream Response)
        {
            if (!Response.Validated)
                return;
            List<AffectedNode>? affectedNodes = Response.Meta?.AffectedNodes;
            // A newly created page is preferred because a mint that needs a fresh page shows up as
            // a created node rather than a modified one.
            LONFTokenPage? createdPage = affectedNodes?.FirstOrDefault(c => c.CreatedNode != null && c.CreatedNode.LedgerEntryType == LedgerEntryType.NFTokenPage)?.CreatedNode?.New as LONFTokenPage;
            if (createdPage != null)
            {
                OnNFTokenMint?.Invoke(createdPage);
            }
            else
            {
                LONFTokenPage? modifiedPage = affectedNodes?.FirstOrDefault(c => c.ModifiedNode != null && c.ModifiedNode.LedgerEntryType == LedgerEntryType.NFTokenPage)?.ModifiedNode?.Final as LONFTokenPage;
                if (modifiedPage == null)
                    return;
                OnNFTokenMint?.Invoke(modifiedPage);
            }
        }

        /// <summary>
        /// Builds the account's summary of the transaction and raises the history and balance
        /// events, each only when its list is non-empty.
        /// </summary>
        private Task<NodeResult> ParseMetaData(TransactionStream tx, string account)
        {
            // NodeResult derives the history and balance lists from the stream for the given
            // account; a null or empty list suppresses the matching event.
            NodeResult nodeResult = new NodeResult(tx, account);
            IReadOnlyList<ExchangeObject>? history = nodeResult.History;
            if (history != null && history.Count > 0)
            {
                this.OnHistory?.Invoke(nodeResult.History);
            }

            IReadOnlyList<BalanceChangeData>? balanceChange = nodeResult.BalanceChange;
            if (balanceChange != null && balanceChange.Count > 0)
            {
                this.OnBalance?.Invoke(nodeResult.BalanceChange);
            }

            // Returns an already completed task holding the summary, so callers do not need to
            // await it.
            return Task.FromResult<NodeResult>(nodeResult);
        }
    }
}
