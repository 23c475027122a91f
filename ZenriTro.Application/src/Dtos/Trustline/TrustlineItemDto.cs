/*
 * Observable data holder for one trustline: token identity, decimal balance, limit and peer limit,
 * inbound and outbound quality values, and no-ripple flags, where NoRipplePeer may be null.
 * Setting properties raises no notification; callers invoke HasChangedAsync themselves.
 */
namespace ZenriTro.Application.Dtos.Trustline
{
    public class TrustlineItemDto : ObservableModel<TrustlineItemDto>
    {
        public string Icon { get; set; }
        public decimal Balance { get; set; }
        public string Issuer { get; set; }
        public string CurrencyCode { get; set; }
        public string Name { get; set; }
        public double Limit { get; set; }
        public string LimitPeer { get; set; }

        public uint QualityIn { get; set; }
        public uint QualityOut { get; set; }
        public bool NoRipple { get; set; }
        public bool? NoRipplePeer { get; set; }
    }
}
