namespace Torritix.TechHub.Sdk.Common.Utilities.Logging;

/// <summary>
/// The log handed in by the caller; each call returns the log so that calls can be chained.
/// </summary>
public interface IDtpLog
{
    IDtpLog Debug(string message);

    IDtpLog Warning(string message);

    IDtpLog Error(string message);
}
