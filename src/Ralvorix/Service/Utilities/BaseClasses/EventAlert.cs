/*
 * Holds one raised event-log alert: the alert, asset, event details, time and mail recipients.
 */
using System;

namespace Ralvorix.Service.Utilities.BaseClasses;

public class EventAlert
{
	public string Alertname;

	public string AssetUnique;

	public string Eventtype;

	public string MailRecipients;

	public string Eventcode;

	public string Logfile;

	public string Message;

	public string Sourcename;

	public DateTime Timegenerated;

	public string User;
}
