namespace ZenriTro.Application.Dtos.Settings;

/// <summary>
/// One auto-lock option. Value is in minutes, judging by AutolockMinutes in SettingDto.
/// </summary>
public sealed class AutoLockDto(string text, int value, bool isActive)
{
    public string Text { get; set; } = text;
    public int Value { get; set; } = value;
    public bool IsActive { get; set; } = isActive;
}
