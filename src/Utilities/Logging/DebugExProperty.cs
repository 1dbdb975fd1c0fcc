namespace Torritix.TechHub.Sdk.Common.Utilities.Logging;

/// <summary>
/// Base for classes that keep the caller's log for debug output.
/// </summary>
public abstract class DebugExProperty(IDtpLog log)
{
    public IDtpLog DebugEx { get; } = log;
}
