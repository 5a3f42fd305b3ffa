/*
 * Carries the reply to an override request: an Echoaccess flag, a message and the InstallStateOld
 * Guid. Values are stored as set, with Echoaccess false and InstallStateOld Guid.Empty by default.
 */
using System;

namespace Ralvorix.Echo.Server.Domain.Dto
{
    public class RelayAccessOverrideResponseDto
    {
        private bool _echoaccess;
        private string _message;
        private Guid _installStateOld;

        public RelayAccessOverrideResponseDto()
        {

        }

        public bool Echoaccess
        {
            get { return _echoaccess; }
            set { _echoaccess = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public Guid InstallStateOld
        {
            get { return _installStateOld; }
            set { _installStateOld = value; }
        }
    }
}
