/*
 * Carries the outcome of a relay access override as four settable values: a success flag, a
 * message, the overridden relay key and an agent key. Nothing is checked; Success defaults to
 * false and both keys to Guid.Empty until they are set.
 */
using System;

namespace Ralvorix.Echo.Server.Domain.Dto
{
    public class OverrideRelayAccessDto
    {
        private bool _success;
        private string _message;
        private Guid _overriddenRelayKey;
        private Guid _agentKey;

        public OverrideRelayAccessDto()
        {

        }

        public bool Success
        {
            get { return _success; }
            set { _success = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public Guid OverriddenRelayKey
        {
            get { return _overriddenRelayKey; }
            set { _overriddenRelayKey = value; }
        }

        public Guid AgentKey
        {
            get { return _agentKey; }
            set { _agentKey = value; }
        }
    }
}
