/*
 * Tests ObserverToObserver's mapping from an observer to a proxy. Create returns one proxy per
 * observer, and that proxy passes OnNext, OnError and OnCompleted on in order. Remove succeeds
 * once and then throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Xunit;

namespace Torritix.TechHub.Sdk.Common.Tests;

public class ObserverToObserverTests
{
    private sealed class RecordingObserver : IObserver<int>
    {
        public List<string> Calls { get; } = [];

        public void OnCompleted() => Calls.Add("completed");

        public void OnError(Exception error) => Calls.Add($"error {error.Message}");

        public void OnNext(int value) => Calls.Add($"next {value}");
    }

    [Fact]
    public void SameObserverGetsOneForwardingProxyThatIsRemovedOnce()
    {
        var mapper = new ObserverToObserver<int>(new TestLog());
        var observer = new RecordingObserver();

        var proxy = mapper.Create(observer);
        // A second Create for the same observer returns the same proxy, not a new one.
        Assert.Same(proxy, mapper.Create(observer));
        Assert.NotSame(observer, proxy);

        proxy.OnNext(7);
        proxy.OnError(new Exception("boom"));
        proxy.OnCompleted();
        Assert.Equal(["next 7", "error boom", "completed"], observer.Calls);

        Assert.True(mapper.Remove(observer));
        // A second Remove throws instead of returning false.
        Assert.Throws<InvalidOperationException>(() => mapper.Remove(observer));
    }
}
