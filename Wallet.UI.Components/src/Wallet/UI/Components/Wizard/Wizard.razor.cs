/*
 * Shows a sequence of WizardItem steps one at a time. The Wizard cascades itself into the Items
 * fragment, where each WizardItem registers under the next integer key. The header then draws a
 * numbered marker, or the caller's StepTemplate, for every step, and the body shows the current
 * step's class, style and content. Every move goes through SetStep.
 */
using System.Collections.Generic;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Wallet.UI.Components.Wizard;

public class Wizard : ComponentBase
{
    [Parameter]
    public string Id { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string Style { get; set; }

    [Parameter]
    public int CurrentStepIndex { get; set; }

    [Parameter]
    public WizardItem CurrentStep { get; set; }

    /// <summary>
    /// Keys are given in registration order (0, 1, 2, ...), so a key equals the step's position.
    /// </summary>
    private Dictionary<int, WizardItem> _items = new();

    [Parameter]
    public RenderFragment<WizardStepInfo> StepTemplate { get; set; }

    [Parameter]
    public RenderFragment Items { get; set; }

    public void MoveNext() => SetStep(CurrentStepIndex + 1);

    public void MovePrev() => SetStep(CurrentStepIndex - 1);

    public void MoveTo(int index) => SetStep(index);

    public WizardStepInfo GetCurrentStepInfo() => new(CurrentStepIndex, CurrentStepIndex, _items.Count);

    internal void RegisterStep(WizardItem step)
    {
        _items.Add(_items.Count, step);
    }

    private IEnumerable<WizardStepInfo> GetSteps()
    {
        var i = 0;
        foreach (var item in _items.Values)
        {
            yield return new WizardStepInfo(i, CurrentStepIndex, _items.Count);
            i++;
        }
    }

    private void SetStep(int index)
    {
        // Out-of-range moves do nothing. MovePrev at step 0 asks for -1 and MoveNext at the last
        // step asks for Count; both are ignored without a re-render.
        if (index >= 0 && index < _items.Count)
        {
            CurrentStepIndex = index;
            CurrentStep = _items[CurrentStepIndex];
            // CurrentStep changes inside the component rather than through the parent, so an
            // explicit re-render is needed.
            StateHasChanged();
        }
    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // Runs after the first render because items register while Items renders; before that
            // _items is empty and SetStep(0) would be ignored.
            SetStep(0);
        }

        base.OnAfterRender(firstRender);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", Id);
        builder.AddAttribute(2, "class", "wizard " + Class);
        builder.AddAttribute(3, "style", Style);
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "wizard-header");
        builder.OpenComponent<CascadingValue<Wizard>>(6);
        builder.AddAttribute(7, "Value", this);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(headerBuilder =>
        {
            headerBuilder.AddContent(9, Items);
            if (StepTemplate == null)
            {
                headerBuilder.OpenElement(10, "div");
                headerBuilder.AddAttribute(11, "class", "d-flex justify-content-center");
                foreach (var stepInfo in GetSteps())
                {
                    var stepClass = stepInfo.IsCurrent ? "wizard-item-current" : string.Empty;
                    // A step cannot be both current and completed. With step 2 current, steps 0
                    // and 1 get wizard-item-completed and step 2 gets wizard-item-current.
                    stepClass = stepInfo.IsCompleted ? "wizard-item-completed" : stepClass;
                    headerBuilder.OpenElement(12, "div");
                    headerBuilder.AddAttribute(13, "class", "align-self-baseline wizard-item " + stepClass);
                    headerBuilder.OpenElement(14, "div");
                    // Displays a 1-based number, so the step at index 0 shows 1.
                    headerBuilder.AddContent(15, ++stepInfo.Index);
                    headerBuilder.CloseElement();
                    headerBuilder.CloseElement();
                }
                headerBuilder.CloseElement();
                return;
            }

            foreach (var stepInfo in GetSteps())
            {
                headerBuilder.AddContent(16, StepTemplate(stepInfo));
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(17, "\r\n    ");
        builder.OpenElement(18, "div");
        // CurrentStep stays null until SetStep first succeeds, so the body renders with just the
        // wizard-body class and no content.
        builder.AddAttribute(19, "class", "wizard-body " + CurrentStep?.Class);
        builder.AddAttribute(20, "style", CurrentStep?.Style);
        builder.AddContent(21, CurrentStep?.ChildContent);
        builder.CloseElement();
        builder.CloseElement();
    }
}
