/*
 * Configures the inherited SMBios tables for Solaris input by setting the split value and
 * registering label-keyed fields, each named by a source path. It also extends the per-processor
 * and per-memory-device items built by the base factories. The constructor fills the fixed tables,
 * and the two overrides add entries each time they are called.
 */
using System.Collections.Generic;

namespace Ralvorix.Scanning.Linux.Model
{
	public class SolarisSmBiosInfo : DmiDecodeInfo
	{
		/// <summary>
		/// Only source values "1" and "8" map to "True". The indexed field turns any other
		/// non-empty value, and an empty one, into "False".
		/// </summary>
		private readonly Dictionary<string, string> _boardFeatures = new Dictionary<string, string>
			{
				{ "1", true.ToString()},
				{ "8", true.ToString()} 
			};

		public SolarisSmBiosInfo()
		{
			// The split value comes from LinuxSMBiosInfo, so this class shares its splitting
			// setting instead of keeping its own.
			split = LinuxSMBiosInfo.SolarisSplit;

			SystemInfo["Serial Number"] = new SMBiosField("Serial_Number", 150);
			SystemInfo["Product Name"] = new SMBiosField("Chassis_Info.BIOS_Object_Name", 150);

			BiosBiosInfo["BIOS Revision"] = new SMBiosField("BIOS_Boot_Specification", 150);
			BiosBiosInfo["Version"] = new SMBiosField("BIOS_Word_Size", 150);
			BiosBiosInfo["Release Date"] = new SMBiosField("BIOS_Release_Date", 150);

			BootStatus["Boot Imposed Reason"] = new SMBiosField("Boot_Image_Status", 150);

			BaseBoardInfo["Product Name"] = new SMBiosField("Chassis_Info.BIOS_Object_Name", 50);

			Enclosure["Hosting Board"] = new SMBiosIndexedField("Hosting_Board_Info.BIOS_Device_Status", _boardFeatures, false.ToString());
			// A value containing a hex token is stored in decimal; one without it becomes
			// "(null)".
			Enclosure["ID"] = new SMBiosHexField("Baseboard_Management_Controller.Controller_Device_Module_Specification.Module_Interrupt_Specification", "(null)");
		}

		public override SMBiosItem newProcessorInfo()
		{
			// The base item is taken first and these keys are then set through the indexer, so on
			// any key clash the Solaris entry replaces the base one.
			SMBiosItem ret = base.newProcessorInfo();
			ret["Status"] = new SMBiosField("Processor_Status", 200);
			ret["Processor Family"] = new SMBiosField("Processor_Family", 200);
			ret["Max Speed"] = new SMBiosField("Processor_Speed", 200);
			ret["L1 Cache Handle"] = new SMBiosField("Processor_Controller.Processor_Memory_Controller.Cache_Memory_L1.Cache_Memory_Type_Information[n]", 200);
			ret["Family"] = new SMBiosField("Processor_Version", 200);
			ret["External Clock"] = new SMBiosField("Processor_External_Clock_Specification", 200);
			return ret;
		}

		public override SMBiosItem newMemoryDeviceInfo()
		{
			// The same rule applies here: base entries named "Memory Device Type" or "Serial
			// Number" are replaced.
			SMBiosItem ret = base.newMemoryDeviceInfo();
			ret["Memory Device Type"] = new SMBiosField("Physical_Memory_Device_List.Physical_Memory_Device.Physical_Memory_Device_Information", 20);
			ret["Serial Number"] = new SMBiosField("Serial_Number", 20);
			return ret;
		}
	}
}
