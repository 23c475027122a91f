namespace ZenriTro.Application.Dtos.Wallet
{
    /// <summary>
    /// A stored wallet as lists show it. Color is the bare base64 PNG avatar.
    /// </summary>
    public class WalletDto
    {
        public int Id { get; set; }
        public int FolderId { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Color { get; set; }
        public bool IsActive { get; set; }
        public bool IsReadOnly { get; set; }
    }
}
