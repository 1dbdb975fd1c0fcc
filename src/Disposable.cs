using System;

namespace Torritix.TechHub.Sdk.Common;

/// <summary>
/// Runs the given action when disposed.
/// </summary>
public sealed class Disposable(Action dispose) : IDisposable
{
    public void Dispose()
    {
        dispose();
    }
}
