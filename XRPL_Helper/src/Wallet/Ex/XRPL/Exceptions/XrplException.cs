namespace Wallet.Ex.XRPL.Exceptions;

/// <summary>
/// An error reported by the ledger client or server.
/// </summary>
public class XrplException : Exception
{
    public XrplException(string message) : base(message)
    {
    }

    public XrplException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

/// <summary>
/// The client could not reach the server or lost the connection.
/// </summary>
public class NotConnectedException : XrplException
{
    public NotConnectedException(string message) : base(message)
    {
    }

    public NotConnectedException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
