// Stand-in for the host client framework, which cannot be had: only what the SDK calls.
using System;
using System.Collections.Generic;

namespace Torritix.Client.Framework.Common;

public class PluginsStartedEventArgs(IEnumerable<object> changedPlugins) : EventArgs
{
    public IEnumerable<object> ChangedPlugins { get; } = changedPlugins;
}
