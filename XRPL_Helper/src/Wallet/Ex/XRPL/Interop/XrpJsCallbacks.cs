using Microsoft.JSInterop;
using Newtonsoft.Json;
using Wallet.Ex.XRPL.Models.Methods;

namespace Wallet.Ex.XRPL.Interop;

/// <summary>
/// Connection events of the page's ledger client, called from the JS module through
/// DotNet.invokeMethodAsync("XRPL_Helper", ...). The events are static: every listener hears every
/// connect, disconnect and error of the one client.
/// </summary>
public static class XrpJsCallbacks
{
    public static event OnConnected? OnConnected;
    public static event OnDisconnect? OnDisconnect;
    public static event OnError? OnError;

    [JSInvokable]
    public static Task Connected()
    {
        return OnConnected?.Invoke() ?? Task.CompletedTask;
    }

    [JSInvokable]
    public static Task Disconnected( int? code )
    {
        return OnDisconnect?.Invoke( code ) ?? Task.CompletedTask;
    }

    /// <param name="data">The error's data (a rippled response) as JSON, or null.</param>
    [JSInvokable]
    public static Task Error( string code, string message, string? data )
    {
        BaseResponse? response = data == null ? null : JsonConvert.DeserializeObject<BaseResponse>( data );
        return OnError?.Invoke( code, message, response! ) ?? Task.CompletedTask;
    }
}
