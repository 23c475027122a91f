/*
 * Base for models that expose a load flag and notify subscribers when they change.
 */
namespace Wallet.UI.App.Models;

public abstract class BaseModel
{
	public bool IsLoaded { get; protected set; }

	public event ModelHasChangedDelegate ModelHasChanged;

	protected void ModelChanged()
	{
		ModelHasChanged?.Invoke(this);
	}
}
