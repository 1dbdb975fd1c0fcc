/*
 * Discards every message and returns itself, so the SDK code under test can log and chain calls
 * without output.
 */
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Sdk.Common.Tests;

internal sealed class TestLog : IDtpLog
{
    public IDtpLog Debug(string message) => this;

    public IDtpLog Warning(string message) => this;

    public IDtpLog Error(string message) => this;
}
