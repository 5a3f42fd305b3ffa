namespace Ralvorix.Echo.Server.Wrappers.HyperV
{
    /// <summary>
    /// The WMI queries of the Hyper-V host scan (root\virtualization, or its v2 namespace).
    /// </summary>
    public static class HyperV
    {
        public const string VMHypervQuery = "SELECT * FROM Msvm_ComputerSystem WHERE Caption = 'Virtual Machine'";
        public const string VMHypervMemoryQuery = "SELECT * FROM Msvm_MemorySettingData";
        public const string VSwitchPortHypervQuery = "SELECT * FROM Msvm_SyntheticEthernetPort";
    }
}
