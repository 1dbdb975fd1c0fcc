using System;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;

namespace Torritix.TechHub.Sdk.Common.PluginInterfaces;

/// <summary>
/// Implemented by a plugin that reports its initialization state.
/// </summary>
public interface IInitializationNotificationSupport
{
    event EventHandler<InitializationStateEventArgs>? InitializationStateNotification;

    Task<InitializationState> GetCurrentInitializationStateAsync();
}
