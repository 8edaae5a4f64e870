/*
 * Exception carrying a message that says why authentication failed.
 */
using System;

namespace AlmeRel.Authentication
{
	public class FailedAuthenticationException : Exception
	{
		public FailedAuthenticationException(string message) : base(message)
		{ }
	}
}
