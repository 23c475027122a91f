/*
 * Collects one account's changes from a transaction: its trust-line node states, an optional XRP
 * account-root node, and a Currency delta computed from each node.
 */
using System.Collections.Generic;
using System.Linq;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Ledger;

namespace XRPL_Helper.Extensions
{
	public class AccountChanges
	{
		public readonly NodeInfo<LOAccountRoot> XrpState;
		public IReadOnlyList<Currency> Delta;
		public IReadOnlyList<NodeInfo<LORippleState>> TokenState { get; }
		public readonly LOAccountRoot AccountRoot;
		public readonly string Account;

		/// <summary>
		/// Delta keeps the trust-line deltas in input order and appends the XRP delta last, but
		/// only when XrpRoot is non-null; AccountRoot is null in that case.
		/// </summary>
		public AccountChanges(string account, IEnumerable<NodeInfo<LORippleState>> tokens, NodeInfo<LOAccountRoot> XrpRoot)
		{
			AccountRoot = XrpRoot?.Final;
			Account = account;
			TokenState = tokens.ToList();
			XrpState = XrpRoot;
			List<Currency> delta = TokenState.Select((ripple_state) => ripple_state.CalculateDelta()).ToList();
			if (XrpRoot != null)
				delta.Add(XrpState.CalculateDelta());
			Delta = delta;
		}
	}
}
