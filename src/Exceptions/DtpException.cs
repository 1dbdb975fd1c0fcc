using System;

namespace Torritix.TechHub.Sdk.Exceptions;

/// <summary>
/// An SDK operation failed; the cause is the inner exception.
/// </summary>
public class DtpException(string message, Exception inner) : Exception(message, inner);
