/*
 * Runs a synchronous or awaited action and writes the message of any exception to the console, so
 * the exception does not reach the caller.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;

namespace Wallet.UI.Components.Base;

public partial class BaseComponent : ComponentBase {
	protected void Execute(Action action) {
		try {
			action.Invoke();
		} catch (Exception ex) {
			Console.WriteLine(ex.Message);
		}
	}

	protected async Task ExecuteAsync(Func<Task> action) {
		try {
			await action.Invoke();
		} catch (Exception ex) {
			Console.WriteLine(ex.Message);
		}
	}
}
