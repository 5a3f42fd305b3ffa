/*
 * Two-member enum: Http is 0, the default, and Https is 1.
 */
namespace TesterCore
{
	public enum HttpProtocol
	{
		Http,
		Https
	}
}
