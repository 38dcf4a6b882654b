/*
 * Exception type thrown by the JSON code in this document when a value is missing or cannot be
 * converted.
 */
using System;

namespace Prinelix.Serialization.Json
{
	public class JSerializerException : Exception
	{
		public JSerializerException()
		{
		}

		public JSerializerException(string message) : base(message)
		{
		}

		public JSerializerException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
