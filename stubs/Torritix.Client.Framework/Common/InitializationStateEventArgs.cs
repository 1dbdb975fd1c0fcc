// Stand-in for the host client framework, which cannot be had: only what the SDK calls.
using System;

namespace Torritix.Client.Framework.Common;

public class InitializationStateEventArgs(InitializationState currentState) : EventArgs
{
    public InitializationState CurrentState { get; } = currentState;
}
