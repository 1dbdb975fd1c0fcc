/*
 * Holds a plugin's initialization state, which starts as NotInitialized, and raises an event with
 * the given sender when SignalInitialization sets it to Initialized. The conditions are copied to
 * a list once, at construction. InitializationConditionsMet checks them in order and logs the
 * first one that fails, but signalling does not depend on that check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

/// <summary>
/// Keeps an initialization state, checks the conditions for initialization and notifies
/// <paramref name="sender"/>'s listeners once it is signalled.
/// </summary>
public class InitializationNotificationSupport(
    object sender,
    IDtpLog log,
    IEnumerable<InitializationNotificationCondition> conditions) : IInitializationNotificationSupport
{
    private readonly List<InitializationNotificationCondition> _conditions = conditions.ToList();
    /// <summary>
    /// The field is volatile so that a read from another thread sees the latest state.
    /// </summary>
    private volatile InitializationState _state = InitializationState.NotInitialized;

    public event EventHandler<InitializationStateEventArgs>? InitializationStateNotification;

    public Task<InitializationState> GetCurrentInitializationStateAsync()
    {
        return Task.FromResult(_state);
    }

    public bool InitializationConditionsMet()
    {
        // FirstOrDefault stops at the first false condition, so later ones are not evaluated. With
        // no conditions the result is true.
        var unmet = _conditions.FirstOrDefault(c => !c.Condition());
        if (unmet is not null)
        {
            log.Debug($"{nameof(InitializationConditionsMet)} - Condition not met: {unmet.Description}");
        }
        return unmet is null;
    }

    public void SignalInitialization()
    {
        // The state is set before the event fires, so a handler that queries it already sees
        // Initialized. Each further call raises the event again.
        _state = InitializationState.Initialized;
        InitializationStateNotification?.Invoke(sender, new InitializationStateEventArgs(_state));
    }
}
