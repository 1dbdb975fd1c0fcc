/*
 * Stores typed values through the agent's secure data calls under names prefixed with a namespace,
 * and keeps a persisted list of which keys exist. New keys are stored by their SHA-256 hash.
 * Plain-text keys found in the list are still read, and they are moved to hashed form on first
 * read or write. Each change to the key list is written to storage before the in-memory set is
 * changed, and list access is serialised on one lock object. The list itself is saved under a
 * fixed name inside the same namespace.
 */
using System.Collections.Generic;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using System;
using System.Security.Cryptography;
using System.Text;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

public sealed class PersistentStore : DebugExProperty, IPersistentStore
{
    private readonly Client.Framework.Interfaces.IAgent _agent;
    private readonly IDtpLog _log;
    private readonly string _keysGuid;
    private readonly object _keysAccess;
    /// <summary>
    /// Holds hashed keys plus any plain keys loaded from the persisted list, and is guarded by
    /// _keysAccess.
    /// </summary>
    private readonly HashSet<string> _keys;
    private readonly Guid _namespace;
    private const string PersistentStoreError = "Persistent Store Failure";

    public PersistentStore(Client.Framework.Interfaces.IAgent agent, IDtpLog log, Guid @namespace)
        : base(log)
    {
        _agent = agent;
        _log = log;
        _namespace = @namespace;
        _keysAccess = new object();
        // The same name for every instance, so a new store over the same namespace finds the list.
        _keysGuid = "5d0f6a7e-3c1b-4e29-9a8d-2f4b7c6e1a30";
        // A missing list loads as null and starts empty, and nothing is written until the first
        // key is added.
        _keys = (HashSet<string>?)_agent.SecureDataLoad(typeof(HashSet<string>), ExpandKey(_keysGuid)) ?? [];
    }

    public T? GetValue<T>(string key)
    {
        var keyHash = GenerateHash(key);

        // Check if key exists
        if (!ContainsKey(key))
        {
            // This is thrown outside the try, so a missing key reaches the caller as
            // ArgumentException rather than wrapped in DtpException.
            throw new ArgumentException($"Key {key} not found");
        }
        try
        {
            // We still need to do this here even though we call this when we query
            // both at the same time since there is a possibility of a race condition
            // where we call setValue immediately after GetValue
            ProtectExistingKey<T>(key);
            // The value is read under the hashed name, because after the migration above it is no
            // longer stored under the plain key.
            return (T?)_agent.SecureDataLoad(typeof(T), ExpandKey(keyHash));
        }
        catch (Exception ex)
        {
            throw new DtpException($"Getting Key {key}.", ex);
        }
    }

    public bool ContainsKey(string key)
    {
        var keyHash = GenerateHash(key);
        lock (_keysAccess)
        {
            // Either form counts, so a key stored only in plain form is still reported as present.
            return _keys.Contains(key) || _keys.Contains(keyHash);
        }
    }

    public bool SetValue<T>(string key, T value)
    {
        // This runs before the lock is taken and swallows its own failures, so a plain entry is
        // dropped without blocking the save.
        DeleteNonHashedKeyIfExist(key);
        try
        {
            var keyHash = GenerateHash(key);
            lock (_keysAccess)
            {
                if (_keys.Contains(keyHash))
                {
                    // Existing values are never overwritten, and the caller must Remove first.
                    // Because this is inside the try, it reaches the caller wrapped in
                    // DtpException.
                    throw new InvalidOperationException($"The key {key} already has a value.");
                }
                var result = _agent.SecureDataSave(value!, ExpandKey(keyHash));

                if (result)
                {
                    // The key list is only updated when the agent reports a successful save. A
                    // false result leaves the list unchanged and is returned as is.
                    AddAndSaveKey(key);
                }
                return result;
            }
        }
        catch (Exception ex)
        {
            throw new DtpException($"Setting key {key}.", ex);
        }
    }

    public (bool ValueExists, T? Value) TryGetValue<T>(string key)
    {
        var keyHash = GenerateHash(key);

        // Check if key exists
        if (!ContainsKey(key))
        {
            return (false, default);
        }
        try
        {
            // We still need to do this here even though we call this when we query
            // both at the same time since there is a possibility of a race condition
            // where we call setValue immediately after GetValue
            ProtectExistingKey<T>(key);
            var value = (T?)_agent.SecureDataLoad(typeof(T), ExpandKey(keyHash));
            // A stored null is reported the same way as a missing key.
            return value == null ? (false, default) : (true, value);
        }
        catch (Exception)
        {
            // Any failure, including one during migration, is reported as absent rather than
            // thrown.
            return (false, default);
        }
    }

    public void Remove(string key)
    {
        var keyHash = GenerateHash(key);

        // Check if key exists
        if (!ContainsKey(key))
        {
            throw new ArgumentException($"Key {key} not found.");
        }

        lock (_keysAccess)
        {
            // double check that the key is still in the HashSet
            if (!_keys.Contains(key) && !_keys.Contains(keyHash))
            {
                throw new ArgumentException($"Key {key} not found.");
            }
            try
            {
                // Both forms are checked, so a key listed in both plain and hashed form has both
                // entries deleted. For each form, the list is rewritten before the data is
                // deleted.
                if (_keys.Contains(key))
                {
                    RemoveAndDeleteNonHashedKey(key);
                    _agent.SecureDataDelete(ExpandKey(key));
                }

                if (_keys.Contains(keyHash))
                {
                    // RemoveAndDeleteKey hashes the key itself, so it is passed the plain key, not
                    // keyHash.
                    RemoveAndDeleteKey(key);
                    _agent.SecureDataDelete(ExpandKey(keyHash));
                }
            }
            catch (Exception ex)
            {
                throw new DtpException($"Removing  key {key},", ex);
            }
        }
    }

    public void Clear()
    {
        var exceptions = new Lazy<List<Exception>>(() => new List<Exception>());
        lock (_keysAccess)
        {
            // This iterates over a copy. Each listed name works for both plain and hashed keys,
            // because ExpandKey only adds the namespace prefix.
            new HashSet<string>(_keys).ForEach(k =>
            {
                try
                {
                    _agent.SecureDataDelete(ExpandKey(k));
                }
                catch (Exception e)
                {
                    exceptions.Value.Add(new DtpException($"An exception occurred clearing key {k}", e));
                }
            });

            // If any delete failed, the list is left as it was, so the remaining entries stay
            // listed and a later Clear can retry them.
            if (exceptions.IsValueCreated)
            {
                throw new AggregateException(exceptions.Value);
            }

            _keys.Clear();
            // The list is written back empty rather than left deleted, following the same
            // delete-then-save order used for every list update.
            _agent.SecureDataDelete(ExpandKey(_keysGuid));
            _agent.SecureDataSave(_keys, ExpandKey(_keysGuid));
        }
    }

    private string ExpandKey(string keyOrKeyHash)
    {
        // A Guid formats as 36 characters, so a hashed entry name is 36 + 1 + 64 = 101 characters
        // long.
        return $"{_namespace}:{keyOrKeyHash}";
    }

    /// <summary>
    /// Persists the new list before updating memory, so on failure the in-memory set still matches
    /// storage; errors are logged and rethrown.
    /// </summary>
    private void AddAndSaveKey(string key)
    {
        try
        {
            var keyHash = GenerateHash(key);
            // The whole list is rewritten each time, using a copy that already holds the new hash,
            // so _keys only changes after both storage calls return.
            var updatedKeys = new HashSet<string>(_keys) { keyHash };

            _agent.SecureDataDelete(ExpandKey(_keysGuid));
            _agent.SecureDataSave(updatedKeys, ExpandKey(_keysGuid));
            _keys.Add(keyHash);
        }
        catch (Exception ex)
        {
            _log.Error(PersistentStoreError)
                .Debug($"Failed to store key {key}: {ex.Message}");
            throw;
        }
    }

    private void RemoveAndDeleteKey(string key)
    {
        try
        {
            var keyHash = GenerateHash(key);
            var updatedKeys = new HashSet<string>(_keys);

            updatedKeys.Remove(keyHash);

            _agent.SecureDataDelete(ExpandKey(_keysGuid));
            _agent.SecureDataSave(updatedKeys, ExpandKey(_keysGuid));
            _keys.Remove(keyHash);
        }
        catch (Exception ex)
        {
            _log.Error(PersistentStoreError)
                .Debug($"Failed to remove key {key}: {ex.Message}");
            throw;
        }
    }

    private string GenerateHash(string input)
    {
        // SHA-256 gives 32 bytes, which become 64 lowercase hex characters. Equal keys therefore
        // always map to the same name, and keys differing only in letter case map to different
        // names.
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(input));
        return Convert.ToHexString(bytes).ToLowerInvariant();
    }

    private void RemoveAndDeleteNonHashedKey(string key)
    {
        try
        {
            var updatedKeys = new HashSet<string>(_keys);
            updatedKeys.Remove(key);

            _agent.SecureDataDelete(ExpandKey(_keysGuid));
            _agent.SecureDataSave(updatedKeys, ExpandKey(_keysGuid));
            _keys.Remove(key);
        }
        catch (Exception ex)
        {
            _log.Error(PersistentStoreError)
                .Debug($"Failed to remove non-hashed key {key}: {ex.Message}");
            throw;
        }
    }

    /// <summary>
    /// Migrates a plain-key entry. It loads the value as T, then saves it under the hash through
    /// SetValue, which first drops the plain entry and its data. Finally it removes the plain key
    /// from the list. The C# lock is reentrant, so the locking inside SetValue on the same thread
    /// does not block.
    /// </summary>
    private void ProtectExistingKey<T>(string key)
    {
        if (ContainsKey(key))
        {
            lock (_keysAccess)
            {
                if (_keys.Contains(key))
                {
                    var loadedValue = _agent.SecureDataLoad(typeof(T), ExpandKey(key));

                    SetValue(key, loadedValue);

                    RemoveAndDeleteNonHashedKey(key);
                }
            }
        }
    }

    private void DeleteNonHashedKeyIfExist(string key)
    {
        try
        {
            // The outer check skips the lock when neither form is listed, and the inner check acts
            // on the plain form only.
            if (ContainsKey(key))
            {
                lock (_keysAccess)
                {
                    if (_keys.Contains(key))
                    {
                        RemoveAndDeleteNonHashedKey(key);
                        _agent.SecureDataDelete(ExpandKey(key));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Failures here are logged and not rethrown.
            _log.Error(PersistentStoreError)
                .Debug($"Failed to remove non-hashed key {key}: {ex.Message}");
        }
    }
}
