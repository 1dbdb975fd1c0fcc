// Stand-in for the host client framework, which cannot be had: only what the SDK calls.
using System;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;

namespace Torritix.Client.Framework;

public class PluginManager : IPluginManager
{
    public event EventHandler<PluginsStartedEventArgs>? PluginsStarted;

    /// <summary>
    /// Raises <see cref="PluginsStarted"/> for the given plugins.
    /// </summary>
    public void StartPlugins(params object[] plugins)
    {
        PluginsStarted?.Invoke(this, new PluginsStartedEventArgs(plugins));
    }
}
