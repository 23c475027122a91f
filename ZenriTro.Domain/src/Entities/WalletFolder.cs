/*
 * Folder record that wallets point to through their FolderId; it holds a key and a name.
 */
namespace ZenriTro.Domain.Entities{
    /// <summary>
    /// filing cabinet
    /// </summary>
    public class WalletFolder{
        public int Id { get; set; }
        public string Name { get; set; }

        public WalletFolder()
        {
            
        }
    }

}
