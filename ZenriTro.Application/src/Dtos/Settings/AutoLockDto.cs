namespace ZenriTro.Application.Dtos.Settings;

/// <summary>
/// One auto-lock option. Value is in seconds, as AuthService adds it to the lock time.
/// </summary>
public sealed class AutoLockDto(string text, int value, bool isActive)
{
    public string Text { get; set; } = text;
    public int Value { get; set; } = value;
    public bool IsActive { get; set; } = isActive;
}
