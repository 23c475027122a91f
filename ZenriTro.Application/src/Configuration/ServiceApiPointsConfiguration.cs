/*
 * Holds the base URIs of the content and transaction backend services, as strings.
 */
namespace ZenriTro.Application.Configuration
{
    public sealed class ServiceApiPointsConfiguration
    {
        public string ContentServiceUri { get; set; }
        
        public string TransactionServiceUri { get; set; }
    }
}
