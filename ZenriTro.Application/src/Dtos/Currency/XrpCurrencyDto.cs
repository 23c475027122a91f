/*
 * Describes one currency balance held by a wallet, including its icon, issuer, code, name and
 * limit, and derives a combined key from the issuer and currency code.
 */
namespace ZenriTro.Application.Dtos.Currency
{
    public sealed class XrpCurrencyDto
    {
        private string _key;

        public string Icon { get; set; }
        public decimal Balance { get; set; }
        public string BalanceStr { get; set; }
        public string Issuer { get; set; }
        public string CurrencyCode { get; set; }
        public string Name { get; set; }
        public string Key => GetKey();
        public double Limit { get; set; }

        /// <summary>
        /// Builds the key once and caches it in _key. For example, an empty Issuer with
        /// CurrencyCode "XRP" gives "-XRP", which the trim turns into "XRP". While the result is
        /// empty it is rebuilt on every read, but once it is non-empty, later changes to Issuer or
        /// CurrencyCode do not change it.
        /// </summary>
        private string GetKey()
        {
            if (string.IsNullOrEmpty(_key))
                _key = $"{Issuer}-{CurrencyCode}".Trim('-');
            return _key;
        }
    }
}
