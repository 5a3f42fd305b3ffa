/*
 * Defines a named event alert with an id, mail recipients and its filter list.
 */
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.BaseClasses;

public class EventAlertDefinition
{
	public List<EventAlertFilter> Filters = new List<EventAlertFilter>();

	public string Alertname;

	public int ID;

	public string MailRecipients;
}
