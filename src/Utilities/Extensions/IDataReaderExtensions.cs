using System;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;

namespace Torritix.TechHub.Sdk.Common.Utilities.Extensions;

/// <summary>
/// Provides extension methods for interacting with the <see cref="IDataReader"/> interface.
/// </summary>
public static class IDataReaderExtensions
{
    /// <summary>
    /// Retrieves the integer field value from the <see cref="IDataReader"/> interface
    /// </summary>
    /// <param name="reader">The <see cref="IDataReader"/> interface</param>
    /// <param name="fieldName">Field name</param>
    /// <returns>Integer field value</returns>
    /// <exception cref="ArgumentException">Throws when given field is not integer</exception>
    public static long GetIntegerField(
        this IDataReader reader,
        string fieldName)
    {
        // The field is read as object so that both 32- and 64-bit storage can be matched below; a
        // typed read of the wrong width could fail.
        var value = reader.GetFieldValue<object>(fieldName);

        // A 32-bit value widens to long without loss.
        if (value is int intValue)
        {
            return intValue;
        }

        if (value is long longValue)
        {
            return longValue;
        }

        // Null, DBNull and any non-integer type end here, with only the field name as the message.
        throw new ArgumentException(fieldName);
    }
}
