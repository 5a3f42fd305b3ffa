/*
 * Carries the settings for closing a ticket automatically: an auto-close id, a user id, a subject,
 * and whether to add history. The constructor fills all four, and their setters stay public.
 */
using System.Data.SqlClient;
using System.DirectoryServices;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using Ralvorix.Service.Utilities.Logging;

namespace Ralvorix.Service.Utilities.BaseClasses
{
	public class TicketClosingClass
	{
		public TicketClosingClass(int autocloseid, int userid, string subject, bool addhistory)
		{
			AutoCloseId = autocloseid;
			UserId = userid;
			Subject = subject;
			AddHistory = addhistory;
		}

		public int AutoCloseId { get; set; }

		public int UserId { get; set; }

		public string Subject { get; set; }

		public bool AddHistory { get; set; }
	}
}
