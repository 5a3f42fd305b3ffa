/*
 * Extends OperatingSystemVersion with a client, server or other type. The constructor always sets
 * the family to Windows, so only this type separates entries that share an Order, such as Vista
 * and Win2008.
 */
using System;
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Client.BL.OsDetection
{
    public class WindowsOperatingSytstemVersion: OperatingSystemVersion
    {
        private WindowsOsType _windowsOsType;
        public WindowsOperatingSytstemVersion(Version order, string version, WindowsOsType osType) : base(order, version, OperatingSystemFamily.Windows)
        {
            WindowsOsType = osType;
        }

        public WindowsOsType WindowsOsType
        {
            get { return _windowsOsType; }
            set { _windowsOsType = value; }
        }
    }
}
