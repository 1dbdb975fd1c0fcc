/*
 * Tests PluginDependencyHelper through the agent's PluginManager. A helper gets dependency
 * interface types and a callback, plugins are started, and each test checks when the callback
 * receives Initialized and what GetPlugin returns. DependencyPlugin forwards its event and state
 * to an InitializationNotificationSupport, so tests signal it by hand. PlainFirstPlugin implements
 * a dependency but not notifications.
 */
using System;
using System.Threading.Tasks;
using Torritix.Client.Framework;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Xunit;

namespace Torritix.TechHub.Sdk.Common.Tests;

public interface IFirstDependency;

public interface ISecondDependency;

public class DependencyPlugin : IAgentPlugin, IInitializationNotificationSupport
{
    private readonly InitializationNotificationSupport _support;

    public DependencyPlugin() => _support = new(this, new TestLog(), []);

    public event EventHandler<InitializationStateEventArgs>? InitializationStateNotification
    {
        add => _support.InitializationStateNotification += value;
        remove => _support.InitializationStateNotification -= value;
    }

    public Task<InitializationState> GetCurrentInitializationStateAsync() => _support.GetCurrentInitializationStateAsync();

    public void SignalInitialization() => _support.SignalInitialization();
}

public class FirstPlugin : DependencyPlugin, IFirstDependency;

public class SecondPlugin : DependencyPlugin, ISecondDependency;

public class PlainFirstPlugin : IAgentPlugin, IFirstDependency;

public class PluginDependencyHelperTests
{
    private readonly Agent _agent = new();
    /// <summary>
    /// RunContinuationsAsynchronously keeps the awaiting test from resuming inside the event
    /// handler that calls TrySetResult. TrySetResult ignores any second call.
    /// </summary>
    private readonly TaskCompletionSource<InitializationState> _callback = new(TaskCreationOptions.RunContinuationsAsynchronously);

    private PluginDependencyHelper NewHelper(params Type[] dependencies) =>
        new(_agent, new TestLog(), dependencies, e => _callback.TrySetResult(e.CurrentState));

    /// <summary>
    /// The five-second cap turns a missing callback into a TimeoutException instead of a hung test.
    /// </summary>
    private Task<InitializationState> Callback() => _callback.Task.WaitAsync(TimeSpan.FromSeconds(5));

    [Fact]
    public async Task AlreadyInitializedDependencyIsSignalledAndHandedOut()
    {
        var helper = NewHelper(typeof(IFirstDependency));
        var plugin = new FirstPlugin();
        // The plugin is signalled before it starts, while nobody is listening, so the helper has
        // to read the state when PluginsStarted arrives.
        plugin.SignalInitialization();

        _agent.PluginManager.StartPlugins(plugin);

        Assert.Equal(InitializationState.Initialized, await Callback());
        Assert.Same(plugin, helper.GetPlugin<IFirstDependency>());
    }

    [Fact]
    public async Task DependencyInitializedAfterStartIsSignalledThen()
    {
        var helper = NewHelper(typeof(IFirstDependency));
        var plugin = new FirstPlugin();
        _agent.PluginManager.StartPlugins(plugin);
        // Right after start the plugin is still NotInitialized, so the callback has not run.
        Assert.False(_callback.Task.IsCompleted);

        plugin.SignalInitialization();

        Assert.Equal(InitializationState.Initialized, await Callback());
        Assert.Same(plugin, helper.GetPlugin<IFirstDependency>());
    }

    [Fact]
    public async Task SignalWaitsForEveryDependency()
    {
        var helper = NewHelper(typeof(IFirstDependency), typeof(ISecondDependency));
        var first = new FirstPlugin();
        var second = new SecondPlugin();
        _agent.PluginManager.StartPlugins(first, second);

        first.SignalInitialization();
        // One of the two dependencies being initialized is not enough to complete the callback.
        Assert.False(_callback.Task.IsCompleted);
        second.SignalInitialization();

        Assert.Equal(InitializationState.Initialized, await Callback());
        Assert.Same(first, helper.GetPlugin<IFirstDependency>());
        Assert.Same(second, helper.GetPlugin<ISecondDependency>());
    }

    [Fact]
    public void PluginWithoutInitializationNotificationsIsNotCounted()
    {
        var helper = NewHelper(typeof(IFirstDependency));

        // A plugin that implements IFirstDependency without notification support neither completes
        // the callback nor is handed out.
        _agent.PluginManager.StartPlugins(new PlainFirstPlugin());

        Assert.False(_callback.Task.IsCompleted);
        Assert.Null(helper.GetPlugin<IFirstDependency>());
    }
}
