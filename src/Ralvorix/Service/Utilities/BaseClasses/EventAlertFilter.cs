/*
 * Pairs a comparison string with two integer codes, Compare and TheOperator.
 */
namespace Ralvorix.Service.Utilities.BaseClasses;

public class EventAlertFilter
{
	public int Compare;

	public string Comparevalue;

	public int TheOperator;
}
