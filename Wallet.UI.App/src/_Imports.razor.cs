#pragma warning restore CS8618
global using Microsoft.AspNetCore.Components.Routing;
global using Microsoft.AspNetCore.Components.Web;
global using static Microsoft.AspNetCore.Components.Web.RenderMode;
global using Microsoft.AspNetCore.Components.Sections;
global using Wallet.UI.Components.FilterBar;
global using Wallet.UI.App.Components.Common;
global using Wallet.UI.App.Components.LoadingTemplates;
global using Wallet.UI.Components;
global using Wallet.UI.Components.RepeatableContent;
