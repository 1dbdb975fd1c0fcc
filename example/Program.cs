// Uses each feature of the SDK once, as a plugin would; the stand-in agent from stubs/ does the host's part.
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Client.Framework;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

// The one agent keeps the secure data and the plugin manager that every section below shares.
var agent = new Agent();
var log = new ConsoleLog();

Console.WriteLine("== PersistentStore");
// A fresh random namespace keeps this run's keys apart from any other store's keys on the same
// agent.
var storeNamespace = Guid.NewGuid();
var store = new PersistentStore(agent, log, storeNamespace);
// SetValue refuses a key that already exists and throws DtpException, so each key is set only once
// in a namespace.
store.SetValue("user", "alice");
store.SetValue("retries", 3);
Console.WriteLine($"user = {store.GetValue<string>("user")}, retries = {store.GetValue<int>("retries")}");
// A missing key gives the tuple (false, null) rather than throwing, and it prints as "(False, )".
Console.WriteLine($"TryGetValue(missing) = {store.TryGetValue<string>("missing")}");
store.Remove("retries");
// A second store over the same agent and namespace reads what the first one saved, so user is
// "alice" and retries is gone after Remove.
var reopened = new PersistentStore(agent, log, storeNamespace);
Console.WriteLine($"new store: user = {reopened.GetValue<string>("user")}, has retries = {reopened.ContainsKey("retries")}");
// Clear empties the namespace for every store over it, not just for this instance.
reopened.Clear();
Console.WriteLine($"after Clear: has user = {reopened.ContainsKey("user")}");

Console.WriteLine("== GetIntegerField");
var table = new DataTable();
table.Columns.Add("small", typeof(int));
table.Columns.Add("big", typeof(long));
table.Columns.Add("name", typeof(string));
// 5,000,000,000 is above int.MaxValue (2,147,483,647), so the big column must be long.
table.Rows.Add(42, 5_000_000_000L, "text");
await using (var reader = new TableReader(table))
{
    // DataTableReader starts before the first row, so ReadAsync has to run before any field is
    // read.
    await reader.ReadAsync(CancellationToken.None);
    // GetIntegerField returns a long for both columns, widening 42 from int.
    Console.WriteLine($"small = {reader.GetIntegerField("small")}, big = {reader.GetIntegerField("big")}");
    try
    {
        // A string column is refused with ArgumentException, whose message is the field name.
        reader.GetIntegerField("name");
    }
    catch (ArgumentException e)
    {
        Console.WriteLine($"name: {e.GetType().Name}: {e.Message}");
    }
}

Console.WriteLine("== PluginDependencyHelper");
// The completion source takes the state that the helper's callback hands over, and TrySetResult
// ignores any later call.
var initialized = new TaskCompletionSource<InitializationState>();
// The helper waits for a started plugin that implements IGreetingPlugin, then calls the lambda
// with the dependency's state.
var helper = new PluginDependencyHelper(agent, log, typeof(IGreetingPlugin), e => initialized.TrySetResult(e.CurrentState));
var plugin = new GreetingPlugin();
// StartPlugins raises PluginsStarted, which the helper is listening to. The plugin is still
// NotInitialized, so the callback waits.
agent.PluginManager.StartPlugins(plugin);
// Signalling raises the plugin's event, and the helper answers by calling back with Initialized.
plugin.Support.SignalInitialization();
// WaitAsync caps the wait at five seconds and throws TimeoutException if no callback arrives.
Console.WriteLine($"callback received: {await initialized.Task.WaitAsync(TimeSpan.FromSeconds(5))}");
var found = helper.GetPlugin<IGreetingPlugin>();
// GetPlugin gives back the started plugin, so Greet prints "Hello, example".
Console.WriteLine($"GetPlugin returned: {found}, which says: {found?.Greet("example")}");

/// <summary>The caller's log, written to the console.</summary>
sealed class ConsoleLog : IDtpLog
{
    public IDtpLog Debug(string message) => Write("debug", message);

    public IDtpLog Warning(string message) => Write("warning", message);

    public IDtpLog Error(string message) => Write("error", message);

    /// <summary>
    /// Write returns the log itself, so callers can chain Debug, Warning and Error calls.
    /// </summary>
    private ConsoleLog Write(string level, string message)
    {
        Console.WriteLine($"  [{level}] {message}");
        return this;
    }
}

/// <summary>The caller's data reader, over a System.Data table.</summary>
sealed class TableReader(DataTable table) : Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager.IDataReader
{
    private readonly DataTableReader _reader = table.CreateDataReader();

    public bool HasRows => _reader.HasRows;

    public Task<bool> ReadAsync(CancellationToken ct) => _reader.ReadAsync(ct);

    /// <summary>
    /// Fields are looked up by name through GetOrdinal and then read by index.
    /// </summary>
    public T GetFieldValue<T>(string name) => _reader.GetFieldValue<T>(_reader.GetOrdinal(name));

    public bool IsDBNull(string field) => _reader.IsDBNull(_reader.GetOrdinal(field));

    public void Dispose() => _reader.Dispose();

    public ValueTask DisposeAsync() => _reader.DisposeAsync();
}

public interface IGreetingPlugin
{
    string Greet(string name);
}

/// <summary>A dependency plugin that reports its initialization through the SDK's helper.</summary>
public class GreetingPlugin : IGreetingPlugin, IAgentPlugin, IInitializationNotificationSupport
{
    /// <summary>
    /// Support is built with the plugin as sender and an empty condition list, so its events name
    /// this plugin.
    /// </summary>
    public GreetingPlugin() => Support = new(this, new ConsoleLog(), []);

    public InitializationNotificationSupport Support { get; }

    /// <summary>
    /// The accessors forward to Support, so a handler added on the plugin receives Support's
    /// notifications.
    /// </summary>
    public event EventHandler<InitializationStateEventArgs>? InitializationStateNotification
    {
        add => Support.InitializationStateNotification += value;
        remove => Support.InitializationStateNotification -= value;
    }

    public Task<InitializationState> GetCurrentInitializationStateAsync() => Support.GetCurrentInitializationStateAsync();

    public string Greet(string name) => $"Hello, {name}";
}
