namespace DRAROVIO.Application.Core.StartUpActions;

/// <summary>
/// Common base of the actions run by the initializer around the migrations.
/// </summary>
public interface IAppStartUpAction
{
}
