using System;

namespace Ralvorix.Echo.Client.BL.Scanning
{
    public class Regconvertor
    {
        public Regconvertor()
        {
        }

        /// <summary>
        /// Maps hive abbreviations to predefined-key handle codes. Matching is exact and
        /// case-sensitive. Unknown text, including "HKPD", gives 0.
        /// </summary>
        public static UInt32 ConvertRoot(string rootvalue)
        {
            switch (rootvalue)
            {
                case "HKCU":
                    return (uint)0x80000001;
                case "HKCR":
                    return (uint)0x80000000;
                case "HKLM":
                    return (uint)0x80000002;

                case "HKU":
                    return (uint)0x80000003;

                case "HKCC":
                    return (uint)0x80000005;
                default:
                    return (uint)0x0;
            }
        }
    }

}
