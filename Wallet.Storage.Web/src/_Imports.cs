/*
 * Declares a public class whose only method, Execute, does nothing.
 */
namespace Wallet.Storage.Web;

public class _Imports
{
	protected void Execute()
	{
	}
}
