/*
 * Account-link bit flags with one defined bit above NoFlags, which is 0.
 */
using System;

namespace Epic.OnlineServices.Auth
{
	[Flags]
	public enum LinkAccountFlags
	{
		NoFlags = 0x0,
		NintendoNsaId = 0x1
	}
}
