namespace ZenriTro.Application.Services.Snackbar
{
    /// <summary>
    /// Kind of message shown in a snackbar.
    /// </summary>
    public enum SnackMessageType 
    { 
        Ok = 0, 
        Error = 1,
        Success = Ok,
        Warning = 2,
        Info = 3
    }
}
