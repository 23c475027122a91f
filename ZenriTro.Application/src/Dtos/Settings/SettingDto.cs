/*
 * Plain data holder for user settings: auto-lock minutes, an erase-after-failed-attempts flag,
 * server, language, currency and whether the balance is shown.
 */
using ZenriTro.Domain.Entities;

namespace ZenriTro.Application.Dtos.Settings
{
    public sealed class SettingDto
    {
        public int AutolockMinutes { get; set; } 
        public bool EraseDataAfter10FailedAttempts { get; set; }
        public string Server { get; set; }
        public string Language { get; set; }
        public string Currency { get; set; }
        public bool ShowBalance { get; set; }
    }
}
