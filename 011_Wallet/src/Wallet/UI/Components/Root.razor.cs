namespace Wallet.UI.Components;

/// <summary>
/// Empty sealed class in the root namespace of the component library.
/// </summary>
public sealed class Root
{
}
