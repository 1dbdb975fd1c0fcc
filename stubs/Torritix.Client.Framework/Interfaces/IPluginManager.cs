// Stand-in for the host client framework, which cannot be had: only what the SDK calls.
using System;
using Torritix.Client.Framework.Common;

namespace Torritix.Client.Framework.Interfaces;

public interface IPluginManager
{
    event EventHandler<PluginsStartedEventArgs>? PluginsStarted;
}
