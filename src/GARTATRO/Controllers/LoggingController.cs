/*
 * Writes audit rows to tblConfigLog and login attempts to tblLoginLog. Each config row records an
 * action id, a description, optional old and new values, the user's id and domain\name, and the
 * database server's getDate() time. Text is cut with MAX_STRING_LENGTH before the insert, and null
 * values go in as DBNull. Overloads that take an Enum convert it with Convert.ToInt32 and hand off
 * to the int versions.
 */
using System;
using System.Web;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    class LoggingController
    {
        /// <summary>
        /// Limit passed to Utils.TrimToLength for the description and for each value's text before
        /// every tblConfigLog insert.
        /// </summary>
        private const int MAX_STRING_LENGTH = 500;
        
        /// <summary>
        /// Values are turned into text with ToString() before trimming; a null description is
        /// stored as an empty string and null values as DBNull.
        /// </summary>
        public static void InsertLogItem(int actionId, string description, object oldValue, object newValue, WebUser user)
        {
            description = Utils.TrimToLength(description, MAX_STRING_LENGTH);
            oldValue = Utils.TrimToLength(oldValue != null ? oldValue.ToString() : null, MAX_STRING_LENGTH);
            newValue = Utils.TrimToLength(newValue != null ? newValue.ToString() : null, MAX_STRING_LENGTH);
			
			DB.ExecuteNonQuery(
				"INSERT INTO tblConfigLog (actionid, description, oldvalue, newvalue, userid, date , displayname) VALUES (@actionid, @description, @oldvalue, @newvalue, @userid, getDate(), @displayname)",
				DB.NewDBParameter("@actionid", actionId),
				DB.NewDBParameter("@description", description ?? ""),
				DB.NewDBParameter("@oldvalue", oldValue ?? DBNull.Value),
				DB.NewDBParameter("@newvalue", newValue ?? DBNull.Value),
				DB.NewDBParameter("@userid", user.UserID),
				DB.NewDBParameter("@displayname", user.UserDomain + "\\" + user.UserName)
			);
        }

        /// <summary>
        /// Action id 3 stores the value as oldvalue and leaves newvalue empty; every other id
        /// stores it as newvalue and leaves oldvalue empty. Example: actionId 2 with value "x"
        /// gives oldvalue NULL and newvalue "x".
        /// </summary>
        public static void InsertLogItem(int actionId, string description, object value, WebUser user)
        {
            description = Utils.TrimToLength(description, MAX_STRING_LENGTH);
            value = Utils.TrimToLength(value != null ? value.ToString() : null, MAX_STRING_LENGTH);
            //Delete
            if (actionId == 3)
            {
				DB.ExecuteNonQuery(
					"INSERT INTO tblConfigLog (actionid, description, oldvalue, newvalue, userid, date, displayname) VALUES (@actionid, @description, @oldvalue, @newvalue, @userid, getDate(), @displayname)",
					DB.NewDBParameter("@actionid", actionId),
					DB.NewDBParameter("@description", description),
					DB.NewDBParameter("@oldvalue", value ?? DBNull.Value),
					DB.NewDBParameter("@newvalue", DBNull.Value),
					DB.NewDBParameter("@userid", user.UserID),
					DB.NewDBParameter("@displayname", user.UserDomain + "\\" + user.UserName)
				);
            }
            //Add
            else
            {
				DB.ExecuteNonQuery(
					"INSERT INTO tblConfigLog (actionid, description, oldvalue, newvalue, userid, date, displayname) VALUES (@actionid, @description, @oldvalue, @newvalue, @userid, getDate(), @displayname)",
					DB.NewDBParameter("@actionid", actionId),
					DB.NewDBParameter("@description", description),
					DB.NewDBParameter("@oldvalue", DBNull.Value),
					DB.NewDBParameter("@newvalue", value ?? DBNull.Value),
					DB.NewDBParameter("@userid", user.UserID),
					DB.NewDBParameter("@displayname", user.UserDomain + "\\" + user.UserName)
				);
            }
        }

        /// <summary>
        /// Logs login.
        /// </summary>
        public static void InsertLogin(bool success, string ipAddress,string username)
        {
			// The cert column gets the session's "x509Subject" value, or an empty string when it
			// is not set, so this needs a current HttpContext with a session.
			DB.ExecuteNonQuery(
				"INSERT INTO tblLoginLog (success, ipaddress, username,cert, date) VALUES (@success, @ipaddress, @username,@cert, getDate())",
				DB.NewDBParameter("@success", success),
				DB.NewDBParameter("@ipaddress", ipAddress),
				DB.NewDBParameter("@username", username),
                DB.NewDBParameter("@cert", Convert.ToString(HttpContext.Current.Session["x509Subject"] ?? ""))
			);
        }

        /// <summary>The same, with the action id given as one of the callers' enums (ItemType, LogType, ...).</summary>
        public static void InsertLogItem(Enum actionId, string description, WebUser user)
        {
            // Convert.ToInt32 takes the enum's numeric value, so the enum values must match the
            // action ids stored in the log.
            InsertLogItem(Convert.ToInt32(actionId), description, user);
        }

        /// <summary>The same overloads with the action id as an enum; those without a user log the current one.</summary>
        public static void InsertLogItem(Enum actionId, string description, object value, WebUser user)
        {
            InsertLogItem(Convert.ToInt32(actionId), description, value, user);
        }

        public static void InsertLogItem(Enum actionId, string description, object oldValue, object newValue, WebUser user)
        {
            InsertLogItem(Convert.ToInt32(actionId), description, oldValue, newValue, user);
        }

        public static void InsertLogItem(Enum actionId, string description, object oldValue, object newValue, WebUser user, string fieldType)
        {
            // Passes fieldType on so the checkbox overload can turn bool values into words.
            InsertLogItem(Convert.ToInt32(actionId), description, oldValue, newValue, user, fieldType);
        }

        public static void InsertLogItem(Enum actionId, string description)
        {
            InsertLogItem(actionId, description, User.Current());
        }

        public static void InsertLogItem(Enum actionId, string description, object value)
        {
            InsertLogItem(actionId, description, value, User.Current());
        }

        public static void InsertLogItem(Enum actionId, string description, object oldValue, object newValue)
        {
            InsertLogItem(actionId, description, oldValue, newValue, User.Current());
        }

        /// <summary>
        /// Records no values: both oldvalue and newvalue are stored as DBNull.
        /// </summary>
        public static void InsertLogItem(int actionId, string description, WebUser user)
        {
            description = Utils.TrimToLength(description, MAX_STRING_LENGTH);
			DB.ExecuteNonQuery(
				"INSERT INTO tblConfigLog (actionid, description, oldvalue, newvalue, userid, date, displayname) VALUES (@actionid, @description, @oldvalue, @newvalue, @userid, getDate(),@displayname)",
				DB.NewDBParameter("@actionid", actionId),
				DB.NewDBParameter("@description", description),
				DB.NewDBParameter("@oldvalue", DBNull.Value),
				DB.NewDBParameter("@newvalue", DBNull.Value),
				DB.NewDBParameter("@userid", user.UserID),
				DB.NewDBParameter("@displayname", user.UserDomain + "\\" + user.UserName)
			);
        }

        /// <summary>
        /// When fieldType is "checkbox", bool values become "Checked" or "Unchecked" before the
        /// usual trim and insert; any other fieldType logs the values as given.
        /// </summary>
        public static void InsertLogItem(int actionId, string description, object oldValue, object newValue, WebUser user, string fieldType)
        {
            //overwrite
            if (fieldType == "checkbox")
            {
                // An oldValue that is not a bool, null included, makes the cast throw; the catch
                // then records no old value.
                try
                {
                    if (!(bool)oldValue)
                    {
                        oldValue = "Unchecked";
                    }
                    else if ((bool)oldValue)
                    {
                        oldValue = "Checked";
                    }
                }
                catch
                {
                    oldValue = null;
                }
                // newValue has no such catch, so with "checkbox" it must be a bool or the cast
                // throws out of the method.
                if (!(bool)newValue)
                {
                    newValue = "Unchecked";
                }
                else if ((bool)newValue)
                {
                    newValue = "Checked";
                }
            }
            description = Utils.TrimToLength(description, MAX_STRING_LENGTH);
            oldValue = Utils.TrimToLength(oldValue != null ? oldValue.ToString() : null, MAX_STRING_LENGTH);
            newValue = Utils.TrimToLength(newValue != null ? newValue.ToString() : null, MAX_STRING_LENGTH);
			
			DB.ExecuteNonQuery(
					"INSERT INTO tblConfigLog (actionid, description, oldvalue, newvalue, userid, date, displayname) VALUES (@actionid, @description, @oldvalue, @newvalue, @userid, getDate(), @displayname)",
					DB.NewDBParameter("@actionid", actionId),
					DB.NewDBParameter("@description", description),
					DB.NewDBParameter("@oldvalue", oldValue ?? DBNull.Value),
					DB.NewDBParameter("@newvalue", newValue ?? DBNull.Value),
					DB.NewDBParameter("@userid", user.UserID),
					DB.NewDBParameter("@displayname", user.UserDomain + "\\" + user.UserName)
					);
        }
    }
}
