using ZenriTro.Domain.Enums;

namespace ZenriTro.Domain.Entities{
    public class Wallet{

        /// <summary>
        /// auto generated
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Where the wallet lives in the storage
        /// </summary>
        public int FolderId { get; set; }

        /// <summary>
        /// Xaman wallet image
        /// </summary>
        public string Image { get; set; }

        
        // Account
        public AccountKeyType KeyType { get; set; }
        
        /// <summary>
        /// only filled if not generated locally, eg.: seed or mnemonic
        /// </summary>
        public string KeyValue { get; set; }
        /// <summary>
        /// Readable before sign-in, as Encrypt returns false; the key text above is stored encrypted.
        /// </summary>
        public string ClassicAddress { get; set; }

        /// <summary>
        /// optional, used to identify 2 users sharing the same address
        /// </summary>
        public string DestinationTag {get; set; }  

        // Key
        public string Algorithm { get; set; }
        /// <summary>
        /// Optional with key material; nothing here checks Algorithm or DerivationPath.
        /// </summary>
        public string DerivationPath { get; set; }

        public string Description {get; set; }
        

        public Wallet()
        {
            
        }
    }

}
