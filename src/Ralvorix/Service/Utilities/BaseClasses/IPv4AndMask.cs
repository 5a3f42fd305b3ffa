/*
 * Pairs an IPv4 address with its subnet mask.
 */
using System.Net;

namespace Ralvorix.Service.Utilities.BaseClasses;

public class IPv4AndMask
{
	public IPAddress IPv4Address;

	public IPAddress SubnetMask;
}
