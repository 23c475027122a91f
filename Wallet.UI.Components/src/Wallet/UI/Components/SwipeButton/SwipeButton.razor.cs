/*
 * Wraps a JavaScript swipe control: a lazily imported module creates the control with a .NET
 * reference to this component, and the script calls back into onConfirmClick and ResetUI. JSButton
 * is only set once initialization finishes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Wallet.UI.Components.SwipeButton;

public partial class SwipeButton
{
    private readonly Lazy<Task<IJSObjectReference>> _moduleTask;
    private IJSObjectReference JSButton;

    [Parameter]
    public EventCallback OnSwiped { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Inject]
    private IJSRuntime js { get; set; }

    public SwipeButton()
    {
        // The tick-based query string gives each instance a distinct module URL, and the import
        // runs on first access to Value.
        _moduleTask = new(() => js.InvokeAsync<IJSObjectReference>("import", $"./_content/Wallet.UI.Components/slider-button.js?k={DateTime.Now.Ticks}").AsTask());
    }


    protected override async Task OnInitializedAsync()
    {
        var _callbackObj = DotNetObjectReference.Create(this);
        JSButton = await (await _moduleTask.Value).InvokeAsync<IJSObjectReference>("createSwipeButton", _callbackObj);
    }


    [JSInvokable]
    public async ValueTask onConfirmClick()
    {
        if (OnSwiped.HasDelegate)
        {
            await OnSwiped.InvokeAsync();
        }
    }

    [JSInvokable]
    public async ValueTask ResetUI()
    {
        await JSButton.InvokeVoidAsync("resetUI");
    }
}
