/*
 * Groups a named parallel ATA entry with its list of MacParallelAtaItem devices. The list starts
 * empty, so items can be added straight away.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Ralvorix.Scanning.Mac.Model
{
	public class MacParallelAta
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string name;

		public List<MacParallelAtaItem> Items = new List<MacParallelAtaItem>();

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}
	}
}
