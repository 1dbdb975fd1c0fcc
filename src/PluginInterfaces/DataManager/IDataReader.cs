using System.Threading.Tasks;
using System.Threading;
using System;

namespace Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;

/// <summary>
/// Reader that gets a forward stream of rows from a data source.
/// </summary>
public interface IDataReader : IDisposable, IAsyncDisposable
{
    /// <summary>
    /// Gets a value that indicates whether the IDbReader contains one or more
    /// rows.
    /// </summary>
    bool HasRows
    {
        // This reports only whether rows exist; it does not advance the reader, so the first row
        // still needs a ReadAsync call.
        get;
    }

    /// <summary>
    /// Advances the data reader to the next record.
    /// </summary>
    /// <returns>
    /// Returns true if there are more records else false if there are no more records.
    /// </returns>
    Task<bool> ReadAsync(CancellationToken ct);

    /// <summary>
    /// Gets the field value
    /// </summary>
    /// <typeparam name="T">Field value type</typeparam>
    /// <param name="name">Field name</param>
    T GetFieldValue<T>(string name);

    /// <summary>
    /// Gets the value that indicates the <c>IDbReader</c> contains <c>null</c> value.
    /// </summary>
    bool IsDBNull(string field);
}
