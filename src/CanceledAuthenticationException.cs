/*
 * Message-less exception that signals a sign-in the user canceled.
 */
using System;

namespace AlmeRel.Authentication
{
	public class CanceledAuthenticationException : Exception
	{ }
}
