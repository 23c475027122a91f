/*
 * Serves as the base for pages bound to a model of type T. The constructor creates the model and,
 * when it is a BaseModel, wires it so that each ModelHasChanged event re-renders the page. During
 * initialization the page's flags go to navigation, then OnPageInitializedAsync and PrepareModel
 * run in that order. A failure in either is kept in lastException, written to the console and
 * shown in a snackbar. DisposeAsync removes the event wiring and cancels _cts.
 */
using ZenriTro.Application.Enums;
using ZenriTro.Application.Services.AppNavigation;
using ZenriTro.Application.Services.Snackbar;
using ZenriTro.Application.Services;
using Microsoft.AspNetCore.Components;
using System;
using System.Threading;
using System.Threading.Tasks;
using Wallet.UI.App.Models;
using Wallet.UI.Core.Services;
using Services = ZenriTro.Application.Services;

namespace Wallet.UI.App.Pages;

public abstract class PageBase<T> : ComponentBase, IAsyncDisposable where T : class, new()
{

    #region Members
    [Inject]
    protected IAppNavigationService appNavigation { get; set; }
    
    [Inject]
    protected INotificationService notificationService { get; set; }

    [Inject]
    protected SnackbarService snackbarService { get; set; }

    [Inject]
    protected ServiceActivator serviceActivator { get; set; }

    [Inject]
    protected Microsoft.JSInterop.IJSRuntime _js { get; set; }

    protected T Model { get; set; }

    protected Exception lastException;

    protected CancellationTokenSource _cts = new CancellationTokenSource();

    protected PageFlags pageFlags;

    #endregion

    #region Initializing
    public PageBase() : base()
    {
        // Runs before any derived constructor body and before injected properties are set; only
        // new T() and the event hookup happen here.
        BindModel();
    }

    protected override async Task OnInitializedAsync()
    {
        // pageFlags is read here, so derived pages set it in their constructor, as Scan does.
        appNavigation.SetFlagsForCurrentPage(pageFlags);

        try
        {
            await OnPageInitializedAsync();
            // Skipped when OnPageInitializedAsync throws.
            await PrepareModel();
        }
        catch (Exception ex)
        {
            lastException = ex;

            Console.WriteLine("ERROR: " + ex.Message);
            Console.WriteLine("STACK TRACE: " + ex.StackTrace);

            snackbarService.AddMessage(SnackMessageType.Error, "Error", ex.Message);
        }

        await base.OnInitializedAsync();
    }

    protected virtual ValueTask PrepareModel()
    {
        return ValueTask.CompletedTask;
    }

    protected virtual ValueTask OnPageInitializedAsync()
    {
        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// Unlike OnInitializedAsync, a failure here is not stored in lastException; it is logged and
    /// shown, and the caller's await completes normally.
    /// </summary>
    protected async Task ExecuteAsync(Func<Task> action)
    {
        try
        {
            await action();
        }
        catch (Exception ex)
        {
            Console.WriteLine("ERROR: " + ex.Message);
            Console.WriteLine("STACK TRACE: " + ex.StackTrace);
            snackbarService.AddMessage(SnackMessageType.Error, "Error", ex.Message);
        }
    }

    private void BindModel()
    {
        Model = new T();

        if (Model is BaseModel model)
        {
            model.ModelHasChanged += ModelHasChanged;
        }
    }

    private void ModelHasChanged(object sender)
    {
        StateHasChanged();
    }
    #endregion

    public virtual ValueTask DisposeAsync()
    {
        if (Model is BaseModel model)
        {
            model.ModelHasChanged -= ModelHasChanged;
        }

        // Cancel comes before Dispose because cancelling a disposed source throws
        // ObjectDisposedException.
        _cts.Cancel();
        _cts.Dispose();

        return ValueTask.CompletedTask;
    }
}
