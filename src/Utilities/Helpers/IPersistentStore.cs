namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

/// <summary>
/// Values kept under keys in the agent's secure storage.
/// </summary>
public interface IPersistentStore
{
    T? GetValue<T>(string key);

    bool ContainsKey(string key);

    bool SetValue<T>(string key, T value);

    (bool ValueExists, T? Value) TryGetValue<T>(string key);

    void Remove(string key);

    void Clear();
}
