// Stand-in for the host client framework, which cannot be had: only what the SDK calls.
using System;

namespace Torritix.Client.Framework.Interfaces;

public interface IAgent
{
    IPluginManager PluginManager { get; }

    bool SecureDataSave(object data, string key);

    object? SecureDataLoad(Type type, string key);

    void SecureDataDelete(string key);
}
