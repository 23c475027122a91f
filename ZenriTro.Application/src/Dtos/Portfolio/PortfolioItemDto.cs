/*
 * Holds one portfolio row: the token's identity, icon and balance, plus an optional price, change
 * and direction.
 */
using ZenriTro.Application.Enums;

namespace ZenriTro.Application.Dtos.Portfolio
{
    public class PortfolioItemDto : ObservableModel<PortfolioItemDto>
    {
        public string Name { get; set; }
        public string Issuer { get; set; }
        public string Token { get; set; }
        public string Icon { get; set; }
        public decimal Balance { get; set; }
        /// <summary>
        /// Price, Change and Direction are nullable, so a row can exist without market data.
        /// </summary>
        public decimal? Price { get; set; }
        public decimal? Change { get; set; }
        public Directions? Direction { get; set; }
    }
}
