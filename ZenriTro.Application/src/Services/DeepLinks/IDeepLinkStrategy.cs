/*
 * Each strategy handles one kind of deep link: IsMatch tests the URI and its parsed query, and
 * Invoke then acts on them.
 */
using System.Collections.Specialized;

namespace ZenriTro.Application.Services.DeepLinks
{
    public interface IDeepLinkStrategy
    {
        bool IsMatch(Uri uri, NameValueCollection query);

        Task Invoke(Uri uri, NameValueCollection query);
    }
}
