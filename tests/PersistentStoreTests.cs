/*
 * Tests PersistentStore against an in-memory Agent. Each test gets its own agent and a random
 * namespace, and NewStore builds a fresh store over both. A read through a new store therefore
 * shows what reached the agent, not what one store instance holds.
 */
using System;
using System.Collections.Generic;
using Torritix.Client.Framework;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Exceptions;
using Xunit;

namespace Torritix.TechHub.Sdk.Common.Tests;

public class PersistentStoreTests
{
    private readonly Agent _agent = new();
    private readonly Guid _namespace = Guid.NewGuid();

    private PersistentStore NewStore() => new(_agent, new TestLog(), _namespace);

    [Fact]
    public void ValueIsReadBackByANewStoreOverTheSameNamespace()
    {
        Assert.True(NewStore().SetValue("token", "secret"));

        var store = NewStore();
        Assert.True(store.ContainsKey("token"));
        Assert.Equal("secret", store.GetValue<string>("token"));
    }

    [Fact]
    public void ExistingAndMissingKeysAreRefused()
    {
        var store = NewStore();
        store.SetValue("count", 1);

        // An existing key is not overwritten. The failure is a DtpException wrapping
        // InvalidOperationException.
        var error = Assert.Throws<DtpException>(() => store.SetValue("count", 2));
        Assert.IsType<InvalidOperationException>(error.InnerException);
        // GetValue and Remove throw on a missing key, while TryGetValue returns (false, default),
        // which is 0 for int.
        Assert.Throws<ArgumentException>(() => store.GetValue<int>("missing"));
        Assert.Throws<ArgumentException>(() => store.Remove("missing"));
        Assert.Equal((false, 0), store.TryGetValue<int>("missing"));
    }

    [Fact]
    public void RemovedKeyIsGone()
    {
        var store = NewStore();
        store.SetValue("count", 1);

        store.Remove("count");

        Assert.False(store.ContainsKey("count"));
        Assert.Equal((false, 0), store.TryGetValue<int>("count"));
    }

    [Fact]
    public void ClearLeavesNoKeyAlsoForANewStore()
    {
        var store = NewStore();
        store.SetValue("a", 1);
        store.SetValue("b", 2);

        store.Clear();

        Assert.False(store.ContainsKey("a"));
        Assert.False(NewStore().ContainsKey("b"));
        // Setting "a" again succeeds after Clear, so the underlying entry itself was removed.
        Assert.True(NewStore().SetValue("a", 3));
    }

    [Fact]
    public void PlainKeyFromOlderDataIsMovedToHashedForm()
    {
        // The agent is seeded directly with a set holding "legacy" under a fixed key in the
        // namespace, and with a value under the plain "{namespace}:legacy" key.
        _agent.SecureDataSave(new HashSet<string> { "legacy" }, $"{_namespace}:5d0f6a7e-3c1b-4e29-9a8d-2f4b7c6e1a30");
        _agent.SecureDataSave("old value", $"{_namespace}:legacy");
        var store = NewStore();

        Assert.Equal("old value", store.GetValue<string>("legacy"));

        // After the first read the plain-key entry is gone from the agent. The value still reads
        // through this store and through a new one, so the read moved it rather than dropping it.
        Assert.Null(_agent.SecureDataLoad(typeof(string), $"{_namespace}:legacy"));
        Assert.Equal("old value", store.GetValue<string>("legacy"));
        Assert.Equal("old value", NewStore().GetValue<string>("legacy"));
    }

    [Fact]
    public void NamespacesDoNotSeeEachOther()
    {
        NewStore().SetValue("token", "mine");

        // This store shares the agent but has another namespace, so it neither sees nor blocks the
        // first store's key.
        var other = new PersistentStore(_agent, new TestLog(), Guid.NewGuid());

        Assert.False(other.ContainsKey("token"));
        Assert.True(other.SetValue("token", "theirs"));
        Assert.Equal("mine", NewStore().GetValue<string>("token"));
    }
}
