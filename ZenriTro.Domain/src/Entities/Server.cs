/*
 * Server record holding an integer key and a host string.
 */
namespace ZenriTro.Domain.Entities{
    public class Server{
        public int Id { get; set; }
        public string Host { get; set; }


        public Server()
        {
            
        }
    }

}
