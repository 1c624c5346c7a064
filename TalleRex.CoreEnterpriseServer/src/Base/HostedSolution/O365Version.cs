/*
 * User property kinds and their value types, both numbered from 1.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
	public enum UserProperty
	{
		HireDate = 1,
		BirthDate = 2
	}

	public enum UserPropertyType
	{
		String = 1,
		Int = 2,
		Date = 3
	}
}
