/*
 * Tracks a set of plugin dependency types and reports when all of them are available and
 * initialized. The constructor subscribes to the agent's plugins-started event and builds one
 * initialization condition per dependency; each condition becomes true once that type has a
 * non-null entry in _plugins. On each event, untracked dependencies are matched against the
 * changed plugins, and their initialization notifications are watched on a background task. When a
 * match reports Initialized it is stored, and once all conditions hold the helper signals
 * initialization, which reaches the caller through onInitialized. The _plugins dictionary is
 * shared across these threads and is always accessed under a lock on itself.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers
{
    public class PluginDependencyHelper : DebugExProperty
    {
        protected readonly IAgent _agent;
        protected readonly IDtpLog _log;
        private readonly Dictionary<Type, IAgentPlugin> _plugins = new Dictionary<Type, IAgentPlugin>();
        private readonly InitializationNotificationSupport _notificationSupport;

        public PluginDependencyHelper(IAgent agent, IDtpLog log, Type dependency, Action<InitializationStateEventArgs> onInitialized)
            : this(agent, log, [dependency], onInitialized)
        {
        }

        public PluginDependencyHelper(IAgent agent, IDtpLog log, IEnumerable<Type> dependencies, Action<InitializationStateEventArgs> onInitialized)
            : base(log)
        {
            _agent = agent;
            _log = log;

            // The dependencies sequence is captured here and enumerated again on every event, in
            // addition to the Count and Select calls below.
            _agent.PluginManager.PluginsStarted += (_, e) => OnPluginsStarted(e, dependencies);
            var dependencyCount = dependencies.Count();
            // Conditions are numbered from 1, so the second of three dependencies is described as
            // (2 of 3).
            _notificationSupport = new InitializationNotificationSupport(
                this,
                log,
                dependencies.Select(
                    (d, i) => new InitializationNotificationCondition(
                        $"Depends on type {d} being available ({i + 1} of {dependencyCount})",
                        () =>
                        {
                            lock (_plugins)
                            {
                                return _plugins.TryGetValue(d, out IAgentPlugin? value) && value != null;
                            }
                        })));

            // Every notification is forwarded to the caller's callback, not only the first.
            _notificationSupport.InitializationStateNotification += (_, e) => onInitialized.Invoke(e);
        }

        public T? GetPlugin<T>() where T : class
        {
            lock (_plugins)
            {
                // Entries are keyed by the exact dependency type given to the constructor, so any
                // other T returns null.
                return _plugins.TryGetValue(typeof(T), out IAgentPlugin? plugin) ? (T)plugin : default;
            }
        }

        private void OnPluginsStarted(
            PluginsStartedEventArgs e,
            IEnumerable<Type> dependencies)
        {
            foreach (var dependency in dependencies)
            {
                lock (_plugins)
                {
                    // Dependencies already stored are skipped, so a later event does not attach
                    // another watcher for them.
                    if (_plugins.ContainsKey(dependency) && _plugins[dependency] != null)
                    {
                        _log.Debug($"OnPluginsStarted -  Dependency {dependency.FullName} is already counted for");
                        continue;
                    }
                }

                var changedPlugin = e.ChangedPlugins.FirstOrDefault(
                        o => o.GetType().GetInterface(dependency.FullName!) != null);
                if (changedPlugin is null)
                {
                    _log.Debug($"OnPluginsStarted -  Dependency {dependency.FullName} is not implemented by any plugin in ChangedPlugins");
                    continue;
                }

                if (changedPlugin is not IAgentPlugin newPlugin)
                {
                    _log.Debug($"OnPluginsStarted -  {changedPlugin.GetType()} changed plugin is not derived from {nameof(IAgentPlugin)} ");
                    continue;
                }

                if (newPlugin is not IInitializationNotificationSupport initializationSupport)
                {
                    // Without notifications this dependency is never stored, so its condition
                    // stays false.
                    _log.Warning($"OnPluginsStarted -  Dependency {dependency.FullName} does not support initialization notifications.");
                    continue;
                }

                _log.Debug($"OnPluginsStarted -  Found dependency {dependency.FullName}");

                // The task is not awaited, so this loop moves on before the plugin's state is
                // known.
                _ = Task.Run(async () =>
                {
                    _log.Debug($"OnPluginsStarted -  Background task related to initialization state changes starts");
                    using var disposable = new Common.Disposable(() => _log.Debug($"Background task related to initialization state changes ends"));

                    // The handler is subscribed before the current state is queried, so a change
                    // to Initialized in between is not lost. If both paths fire, the second call
                    // finds the type already stored and returns.
                    initializationSupport.InitializationStateNotification += (_, args) => PluginInitialized(dependency, newPlugin, args.CurrentState);
                    var initializationState = await initializationSupport.GetCurrentInitializationStateAsync().ConfigureAwait(false);
                    if (initializationState == InitializationState.Initialized)
                    {
                        PluginInitialized(dependency, newPlugin, InitializationState.Initialized);
                    }
                });
            }
        }

        private void PluginInitialized(Type pluginType, IAgentPlugin newPlugin, InitializationState state)
        {
            // Any other state is only logged, and an entry stored earlier is never removed here.
            if (state != InitializationState.Initialized)
            {
                _log.Debug($"{nameof(PluginInitialized)} - {pluginType.FullName} is not {nameof(InitializationState.Initialized)} but rather {state}");
                return;
            }

            // Track it if the type is not there.
            lock (_plugins)
            {
                // This is checked under the lock because the event handler and the current-state
                // check can run on different threads.
                if (_plugins.ContainsKey(pluginType))
                {
                    _log.Debug($"{nameof(PluginInitialized)} - {pluginType.FullName} is already counted for");
                    return;
                }
                try
                {
                    _log.Debug($"{nameof(PluginInitialized)} - Dependency {pluginType.FullName} is initialized. Tracking/Counting it");
                    _plugins.Add(pluginType, newPlugin);
                }
                catch (ArgumentException e)
                {
                    _log.Error($"{nameof(PluginInitialized)} - Tried to add a plugin dependency twice ({pluginType.FullName}): {e}");
                }
                catch (Exception e)
                {
                    _log.Error($"{nameof(PluginInitialized)} - An exception occurred while storing a {pluginType.FullName} plugin dependency: {e}");
                }
            }

            // This is evaluated after the lock is released, and each condition takes the _plugins
            // lock itself.
            if (_notificationSupport.InitializationConditionsMet())
            {
                _log.Debug($"{nameof(PluginInitialized)} - signaling initialization of {pluginType.FullName}");
                _notificationSupport.SignalInitialization();
            }
        }
    }
}
