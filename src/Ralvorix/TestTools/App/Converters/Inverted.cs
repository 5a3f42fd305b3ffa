/*
 * Two-valued enum: No is 0, the default, and Yes is 1.
 */
namespace Ralvorix.TestTools.App.Converters
{
	public enum Inverted
	{
		No,
		Yes
	}
}
