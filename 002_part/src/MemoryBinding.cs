/*
 * Exposes memory figures with fixed values: AvailableMemory always reports 0 and the notification
 * level always reports Normal.
 */
using UnityEngine;

public class MemoryBinding
{
    // Bridge for OS memory notification (low-memory).
    public enum OSMemoryNotificationLevel
    {
        Any = -1,
        Normal = 0,
        Warning = 1,
        Urgent = 2,
        Critical = 3,
    }

    // Static properties
    public static uint AvailableMemory { get { return 0u; } }
    public static OSMemoryNotificationLevel OSMemoryNotificationCurrentLevel { get { return OSMemoryNotificationLevel.Normal; } }
}
