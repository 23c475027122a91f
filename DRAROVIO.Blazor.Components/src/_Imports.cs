/*
 * Empty class whose Execute method does no work.
 */
namespace DRAROVIO.Blazor.Components;

public class _Imports {
    protected void Execute() {
    }
}
