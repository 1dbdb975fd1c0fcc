// Stand-in for the host client framework, which cannot be had: only what the SDK calls.
namespace Torritix.Client.Framework.Interfaces;

/// <summary>
/// Marks a plugin of the agent.
/// </summary>
public interface IAgentPlugin
{
}
