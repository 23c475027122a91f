// Local stand-in for the WalletConnect SDK and relay: JSON-RPC shapes and the attributes that name a request's method.
namespace Reown.Core.Network.Models;

public class Error
{
    public string Message { get; set; }
}

public class JsonRpcRequest<T>
{
    public long Id { get; set; }
    public string Method { get; set; }
    public T Params { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public class RpcMethodAttribute(string method) : Attribute
{
    public string MethodName { get; } = method;
}

[AttributeUsage(AttributeTargets.Class)]
public class RpcRequestOptionsAttribute(long ttl, int tag) : Attribute
{
    public long Ttl { get; } = ttl;
    public int Tag { get; } = tag;
}

[AttributeUsage(AttributeTargets.Class)]
public class RpcResponseOptionsAttribute(long ttl, int tag) : Attribute
{
    public long Ttl { get; } = ttl;
    public int Tag { get; } = tag;
}
