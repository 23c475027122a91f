namespace WalletContentService.Api.Client.Configurations
{
    /// <summary>
    /// Bound from configuration. ContentServiceUri must be an absolute URI.
    /// </summary>
    public sealed class ServiceApiPointsConfiguration
    {
        /// <summary>
        /// This configuration point is for API service.
        /// </summary>
        public string ContentServiceUri { get; set; } = default!;
    }
}
