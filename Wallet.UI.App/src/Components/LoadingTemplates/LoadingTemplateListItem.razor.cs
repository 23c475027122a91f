using Microsoft.AspNetCore.Components;

namespace Wallet.UI.App.Components.LoadingTemplates;

public partial class LoadingTemplateListItem : ComponentBase
{
}
