// Stand-in for the host client framework, which cannot be had: only what the SDK calls.
namespace Torritix.Client.Framework.Common;

public enum InitializationState
{
    NotInitialized,
    Initialized,
}
