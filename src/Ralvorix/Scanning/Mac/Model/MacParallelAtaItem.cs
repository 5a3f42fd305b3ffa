/*
 * Describes one device on a parallel ATA bus with thirteen text values and a list of the volumes
 * on it. The text values include model, revision, serial, protocol, socket type, unit number, BSD
 * name, capacity and SMART status. Every value is stored and returned as given, with no parsing or
 * checks, and stays null until set. Together with MacParallelAta this class forms a tree: a bus
 * entry holds items, and each item holds volumes.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Ralvorix.Scanning.Mac.Model
{
	public class MacParallelAtaItem
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string name;

		/// <summary>
		/// DetachableDrive and the later RemovableMedia are strings rather than bools, so the
		/// caller decides how to read their text.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string detachableDrive;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string deviceModel;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string deviceRevision;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string deviceSerial;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string protocol;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string socketType;

		/// <summary>
		/// unitNumber is text, so it cannot be used as an index without parsing.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string unitNumber;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string bsdName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string removableMedia;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string os9Drivers;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string smartStatus;

		/// <summary>
		/// capacity is stored as text, so sizes compare as strings: "500" orders after "1000"
		/// because '5' follows '1'.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string capacity;

		/// <summary>
		/// The volume list is created empty together with the item, so adding volumes needs no null
		/// check.
		/// </summary>
		public List<MacVolume> Volumes = new List<MacVolume>();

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

		public string DetachableDrive
		{
			get
			{
				return this.detachableDrive;
			}
			set
			{
				this.detachableDrive = value;
			}
		}

		public string DeviceModel
		{
			get
			{
				return this.deviceModel;
			}
			set
			{
				this.deviceModel = value;
			}
		}

		public string DeviceRevision
		{
			get
			{
				return this.deviceRevision;
			}
			set
			{
				this.deviceRevision = value;
			}
		}

		public string DeviceSerial
		{
			get
			{
				return this.deviceSerial;
			}
			set
			{
				this.deviceSerial = value;
			}
		}

		public string Protocol
		{
			get
			{
				return this.protocol;
			}
			set
			{
				this.protocol = value;
			}
		}

		public string SocketType
		{
			get
			{
				return this.socketType;
			}
			set
			{
				this.socketType = value;
			}
		}

		public string UnitNumber
		{
			get
			{
				return this.unitNumber;
			}
			set
			{
				this.unitNumber = value;
			}
		}

		public string BSDName
		{
			get
			{
				return this.bsdName;
			}
			set
			{
				this.bsdName = value;
			}
		}

		public string RemovableMedia
		{
			get
			{
				return this.removableMedia;
			}
			set
			{
				this.removableMedia = value;
			}
		}

		public string OS9Drivers
		{
			get
			{
				return this.os9Drivers;
			}
			set
			{
				this.os9Drivers = value;
			}
		}

		public string SmartStatus
		{
			get
			{
				return this.smartStatus;
			}
			set
			{
				this.smartStatus = value;
			}
		}

		public string Capacity
		{
			get
			{
				return this.capacity;
			}
			set
			{
				this.capacity = value;
			}
		}
	}
}
