/*
 * Wraps each observer in a forwarding proxy and remembers which proxy belongs to which original,
 * so a caller can hand out the proxy and later remove it by passing the original. The map is keyed
 * by proxy, and lookups by original scan the values.
 */
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

internal class ObserverWrapper<T> : IObserver<T>
{
    private readonly IObserver<T> _original;

    internal ObserverWrapper(IObserver<T> original)
    {
        _original = original;
    }

    void IObserver<T>.OnCompleted()
    {
        _original.OnCompleted();
    }

    void IObserver<T>.OnError(Exception error)
    {
        _original.OnError(error);
    }

    void IObserver<T>.OnNext(T value)
    {
        _original.OnNext(value);
    }
}

internal class ObserverToObserver<T>(IDtpLog log) : DebugExProperty(log)
{
    private readonly Dictionary<IObserver<T>, IObserver<T>> _observersMap = new();

    /// <summary>
    /// Calling this again with the same original returns the proxy already stored instead of adding
    /// a second one.
    /// </summary>
    public IObserver<T> Create(IObserver<T> original)
    {
        // adding mapping proxy observer for each observer call
        if (_observersMap.ContainsValue(original))
        {
            return GetMapped(original);
        }
        var proxy = new ObserverWrapper<T>(original);
        _observersMap.Add(proxy, original);
        return proxy;
    }

    public bool Remove(IObserver<T> original)
    {
        // removing proxy for given observer
        return _observersMap.Remove(GetMapped(original));
    }

    /// <summary>
    /// This is a linear scan comparing references. First throws InvalidOperationException when the
    /// original was never registered, so Remove fails that way rather than returning false.
    /// </summary>
    private IObserver<T> GetMapped(IObserver<T> value)
    {
        return _observersMap
            .First(o => o.Value == value)
            .Key;
    }
}
