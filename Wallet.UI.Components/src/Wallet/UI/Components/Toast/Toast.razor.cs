/*
 * Declares a component class that adds no parameters, state or render logic to ComponentBase.
 */
using Microsoft.AspNetCore.Components;

namespace Wallet.UI.Components.Toast;

public class Toast : ComponentBase
{
}
