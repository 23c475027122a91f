/*
 * Two public static, non-readonly fields that hold snackbar settings.
 */
namespace ZenriTro.Application.Services.Snackbar;

internal class Constants
{
	public static int VISIBLE_MESSAGES_COUNT = 3;
	public static int REMOVE_MESSAGE_DELAY = 5000;
}
