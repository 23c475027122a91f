/*
 * Carries one integer Version value and nothing else.
 */
using System;

namespace ZenriTro.Application.Dtos.Settings;

public sealed class AppInfo
{
    public int Version { get; set; }
}
