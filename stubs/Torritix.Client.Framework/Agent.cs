// Stand-in for the host client framework, which cannot be had: only what the SDK calls.
using System;
using System.Collections.Concurrent;
using System.Text.Json;
using Torritix.Client.Framework.Interfaces;

namespace Torritix.Client.Framework;

/// <summary>
/// Keeps secure data in memory as JSON, so a load returns a new object of the asked type.
/// </summary>
public class Agent : IAgent
{
    private readonly ConcurrentDictionary<string, string> _secureData = new();

    public PluginManager PluginManager { get; } = new();

    IPluginManager IAgent.PluginManager => PluginManager;

    /// <summary>
    /// A save onto an existing entry returns false and changes nothing.
    /// </summary>
    public bool SecureDataSave(object data, string key)
    {
        return _secureData.TryAdd(key, JsonSerializer.Serialize(data, data.GetType()));
    }

    public object? SecureDataLoad(Type type, string key)
    {
        return _secureData.TryGetValue(key, out var json) ? JsonSerializer.Deserialize(json, type) : null;
    }

    public void SecureDataDelete(string key)
    {
        _secureData.TryRemove(key, out _);
    }
}
