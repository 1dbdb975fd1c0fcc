using System;

namespace Torritix.TechHub.Sdk.Exceptions;

public class DtpException(string message, Exception inner) : Exception(message, inner);
