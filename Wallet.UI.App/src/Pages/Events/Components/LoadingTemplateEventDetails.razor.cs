using Microsoft.AspNetCore.Components;

namespace Wallet.UI.App.Pages.Events.Components;

public partial class LoadingTemplateEventDetails : ComponentBase
{
}
