/*
 * Tests GetIntegerField over a one-row dictionary reader. An int field comes back widened to long,
 * and a long field comes back unchanged. A string or DBNull field throws ArgumentException whose
 * message is just the field name.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Xunit;

namespace Torritix.TechHub.Sdk.Common.Tests;

public class IDataReaderExtensionsTests
{
    private sealed class RowReader(Dictionary<string, object> row) : IDataReader
    {
        public bool HasRows => true;

        public Task<bool> ReadAsync(CancellationToken ct) => Task.FromResult(true);

        /// <summary>
        /// The cast unboxes, and unboxing needs the exact type, so reading the int entry as long
        /// here would throw InvalidCastException.
        /// </summary>
        public T GetFieldValue<T>(string name) => (T)row[name];

        public bool IsDBNull(string field) => row[field] is DBNull;

        public void Dispose() { }

        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }

    /// <summary>
    /// "text" holds the digits "42", which shows that strings are not parsed, and "long" holds a
    /// value beyond int range.
    /// </summary>
    private readonly RowReader _reader = new(new()
    {
        ["int"] = 42, ["long"] = 5_000_000_000L, ["text"] = "42", ["null"] = DBNull.Value,
    });

    [Fact]
    public void IntFieldIsWidenedAndLongFieldKept()
    {
        Assert.Equal(42L, _reader.GetIntegerField("int"));
        Assert.Equal(5_000_000_000L, _reader.GetIntegerField("long"));
    }

    [Fact]
    public void NonIntegerFieldThrowsNamingTheField()
    {
        Assert.Equal("text", Assert.Throws<ArgumentException>(() => _reader.GetIntegerField("text")).Message);
        Assert.Equal("null", Assert.Throws<ArgumentException>(() => _reader.GetIntegerField("null")).Message);
    }
}
