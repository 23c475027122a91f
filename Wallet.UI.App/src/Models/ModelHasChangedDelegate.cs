/*
 * Delegate type for void callbacks that receive only a sender object.
 */
namespace Wallet.UI.App.Models;

public delegate void ModelHasChangedDelegate(object sender);
