namespace Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;

/// <summary>
/// The version of a database table.
/// </summary>
public record VersionInfo(int Version);
