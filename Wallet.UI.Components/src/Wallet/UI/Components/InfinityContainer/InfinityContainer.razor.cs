/*
 * Wraps child content in a vertically scrolling div and calls LoadContent when the user scrolls
 * near its bottom, for loading more items on demand. Each render emits the CSS and a script that
 * defines window.Container. After the first render a JavaScript Container object is created for
 * this div; it sets the div's height and later answers scroll measurements. Scroll events go to
 * OnScroll, which asks that object for the scroll position and invokes LoadContent when the
 * remaining distance is under MaxSpan. While loading, the disabled flag blocks repeated loads and
 * adds a spinner below the content.
 */
using ZenriTro.Application.Services.Snackbar;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Wallet.UI.Components.InfinityContainer
{
    public class InfinityContainer : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Negative side margins with matching padding let the scroll area reach 16px past its
        /// parent on each side while content stays aligned.
        /// </summary>
        private const string StyleMarkup =
            "<style>\r\n" +
            "    .scroll-container {\r\n" +
            "        overflow-y: scroll;\r\n" +
            "        position: relative;\r\n" +
            "        padding: 0 16px;\r\n" +
            "        margin-left: -16px;\r\n" +
            "        margin-right: -16px;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .loader{\r\n" +
            "        height: 20px;\r\n" +
            "        text-align: center;\r\n" +
            "        padding-top: 8px;\r\n" +
            "    }\r\n" +
            "</style>\r\n\r\n";

        /// <summary>
        /// The constructor fixes the element height to the viewport minus the offset, e.g. offset
        /// "56px" gives calc(100vh - 56px). getScrollData returns keys named like the ContainerInfo
        /// properties, so the result can be read back into that class.
        /// </summary>
        private const string ScriptMarkup =
            "<script>\r\n" +
            "    class Container {\r\n" +
            "        constructor(id, offset) {\r\n" +
            "            this.containerId = id;\r\n" +
            "            this.element = document.getElementById(id);\r\n" +
            "            this.element.style.height = \"calc(100vh - \" + offset + \")\";\r\n" +
            "        }\r\n" +
            "\r\n" +
            "        getScrollData() {\r\n" +
            "            return { ScrollTop: this.element.scrollTop, ScrollHeight: this.element.scrollHeight, ClientHeight: this.element.clientHeight };\r\n" +
            "        }\r\n" +
            "\r\n" +
            "        static createInstance(containerId, offset) {\r\n" +
            "            var container = new Container(containerId, offset);\r\n" +
            "            return container;\r\n" +
            "        }\r\n" +
            "    }\r\n" +
            "    window.Container = Container;\r\n" +
            "</script>\r\n\r\n";

        private object _lock = new object();
        /// <summary>
        /// Set while OnScroll runs; any scroll event arriving meanwhile returns at once instead of
        /// querying again.
        /// </summary>
        private bool _lockWasTaken;

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        public SnackbarService snackbarService { get; set; }

        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public EventCallback LoadContent { get; set; }

        /// <summary>
        /// Distance in pixels from the bottom below which LoadContent is called.
        /// </summary>
        [Parameter]
        public int MaxSpan { get; set; } = 20;

        [Parameter]
        public string HeightOffset { get; set; } = "0px";

        private bool disabled = false;

        private IJSObjectReference containerJsRef;


        protected override Task OnInitializedAsync()
        {
            Id = string.IsNullOrWhiteSpace(Id) ? $"id-{Guid.NewGuid()}" : Id;

            return base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            // Created only after the first render, since the script looks the element up by Id in
            // the document. Until then containerJsRef is null, and OnScroll needs it.
            if (firstRender)
                containerJsRef = await JSRuntime.InvokeAsync<IJSObjectReference>("Container.createInstance", Id, HeightOffset);
        }

        // The script object made after the first render is released with the component.
        public async ValueTask DisposeAsync()
        {
            if (containerJsRef != null)
                await containerJsRef.DisposeAsync();
        }

        private async Task OnScroll()
        {
            if (disabled || _lockWasTaken)
                return;

            try
            {
                Monitor.Enter(_lock, ref _lockWasTaken);

                var container = await containerJsRef.InvokeAsync<ContainerInfo>("getScrollData");

                // Remaining distance below the visible area. For example, ScrollHeight 1000,
                // ScrollTop 600 and ClientHeight 390 leave 10, under the default MaxSpan of 20, so
                // loading starts.
                if (container.ScrollHeight - (container.ScrollTop + container.ClientHeight) < MaxSpan)
                {
                    disabled = true;

                    await LoadContent.InvokeAsync();
                }
            }
            finally
            {
                if (_lockWasTaken)
                {
                    Monitor.Exit(_lock);
                    _lockWasTaken = false;
                }

                // Cleared whether loading ran, was skipped or threw, so the next scroll event can
                // trigger again.
                disabled = false;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, StyleMarkup);
            builder.AddMarkupContent(1, ScriptMarkup);

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "id", Id);
            builder.AddAttribute(4, "class", "scroll-container " + Class);
            builder.AddAttribute(5, "onscroll", EventCallback.Factory.Create<EventArgs>(this, OnScroll));

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "content");
            builder.AddContent(8, ChildContent);
            builder.CloseElement();

            // The spinner is part of the markup only while disabled is set, which OnScroll does
            // for the duration of LoadContent.
            if (disabled)
                builder.AddMarkupContent(9, "<div class=\"loader\"><div><div class=\"spinner-border text-primary\" role=\"status\"></div></div></div>");

            builder.CloseElement();
        }


        private sealed class ContainerInfo
        {
            public double ScrollTop { get; set; }

            public double ScrollHeight { get; set; }

            public double ClientHeight { get; set; }
        }
    }
}
