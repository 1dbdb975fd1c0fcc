using System;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

/// <summary>
/// A described condition that must hold before initialization is signalled.
/// </summary>
public class InitializationNotificationCondition(string description, Func<bool> condition)
{
    public string Description { get; } = description;

    public Func<bool> Condition { get; } = condition;
}
