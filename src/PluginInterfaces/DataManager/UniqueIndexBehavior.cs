namespace Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;

/// <summary>
/// How <see cref="IDataTable.AddIndexAsync"/> treats uniqueness of the index.
/// </summary>
public enum UniqueIndexBehavior
{
    /// <summary>The index is not unique.</summary>
    NotUnique,

    /// <summary>The index is unique, and a clash throws.</summary>
    Unique,

    /// <summary>The index is unique, and a thrown error is ignored.</summary>
    UniqueIgnoreThrow,
}
