namespace Ralvorix.Scanning.Linux.Enums
{
    /// <summary>
    /// Enumeration of Smbios/DMI Types
    /// </summary>
    public enum DmiType
    {
        /// <summary>
        /// Member positions match the SMBIOS type numbers in the trailing comments, so the order
        /// must stay as is; a cast to int gives the type number.
        /// </summary>
        BIOS,//0	BIOS information
        System,//1	System information
        Baseboard,//2	Baseboard (MotherBoard) Information
        Chassis,//3	Enclosure
        Processor,//4	Processor information
        MemoryController,//5	Memory Controller Information
        MemoryModule,//6	Memory Module Information
        Cache,//7	Cache Information
        PortConnector,//8	Port Connector Information
        SystemSlots,//9	System Slots Information
        OnBoardDevices,//10	On Board Devices Information
        OEMStrings,//11	OEM Strings
        SystemConfigurationOptions,//12	System Configuration Options
        BIOSLanguage,//13	BIOS Language Information
        GroupAssociations,//14	Group Associations
        SystemEventLog,//15	System Event Log
        PhysicalMemoryArray,//16	Physical Memory Array
        MemoryDevice,//17	Memory Device
        /// <summary>
        /// X86bit holds the 32-bit memory error type despite its name.
        /// </summary>
        X86bitMemoryError,//18	32-bit Memory Error
        MemoryArrayMappedAddress,//19	Memory Array Mapped Address
        MemoryDeviceMappedAddress,//20	Memory Device Mapped Address
        BuiltinPointingDevice,//21	Built-in Pointing Device
        PortableBattery,//22	Portable Battery
        SystemReset,//23	System Reset
        HardwareSecurity,//24	Hardware Security
        SystemPowerControls,//25	System Power Controls
        VoltageProbe,//26	Voltage Probe
        CoolingDevice,//27	Cooling Device
        TemperatureProbe,//28	Temperature Probe
        ElectricalCurrentProbe,//29	Electrical Current Probe
        OutofbandRemoteAccess,//30	Out-of-band Remote Access
        BootIntegrityServices,//31	Boot Integrity Services
        SystemBoot,//32	System Boot
        X64bitMemoryError,//33	64-bit Memory Error
        ManagementDevice,//34	Management Device
        ManagementDeviceComponent,//35	Management Device Component
        ManagementDeviceThresholdData,//36	Management Device Threshold Data
        MemoryChannel,//37	Memory Channel
        IPMIDevice,//38	IPMI Device
        PowerSupply,//39	Power Supply
        AdditionalInformation,//40	Additional Information
        OnboardDevicesExtendedInformation,//41	Onboard Device Extended Information
        ManagementControllerHostInterface//42	Management Controller Host Interface
    }

};
