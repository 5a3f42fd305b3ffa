/*
 * Carries a license key and an install-state Guid for a relay access request; it has the same
 * shape as RelayAccessOverrideRequestDto but is a separate type, so the two are not
 * interchangeable.
 */
using System;

namespace Ralvorix.Echo.Server.Domain.Dto
{
    public class RelayAccessRequestDto
    {
        private string _licenseKey;
        private Guid _installState;

        public RelayAccessRequestDto()
        {
            
        }

        public string LicenseKey
        {
            get { return _licenseKey; }
            set { _licenseKey = value; }
        }

        public Guid InstallState
        {
            get { return _installState; }
            set { _installState = value; }
        }
    }
}
