/*
 * Groups permission entries and renders each one, through its own ToXml, inside a separate
 * Permissions element.
 */
using System.Collections.Generic;
using System.Text;
using Ralvorix.Service.Domain;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
	public class SharePermissionInfo : IScanResult
	{
		private List<PermissionInfo> _Permissions = new List<PermissionInfo>();

		public List<PermissionInfo> Permissions
		{
			get
			{
				return _Permissions;
			}
			set
			{
				_Permissions = value;
			}
		}

		public string ToXml()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// An empty list yields an empty string; the list is created at construction, but
			// assigning null through the setter makes this loop throw.
			foreach (PermissionInfo permission in Permissions)
			{
				stringBuilder.AppendLine("<Permissions>");
				stringBuilder.Append(permission.ToXml());
				stringBuilder.AppendLine("</Permissions>");
			}
			return stringBuilder.ToString();
		}
	}
}
