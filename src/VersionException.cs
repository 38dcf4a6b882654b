/*
 * An exception type that carries only a message, which it passes to Exception.
 */
using System;

public class VersionException : Exception
{
    public VersionException(string message) : base(message)
    {
    }
}
