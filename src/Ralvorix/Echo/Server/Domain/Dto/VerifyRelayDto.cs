/*
 * Carries the result of verifying a relay: a RelayAccessibilty value, a message and an optional
 * agent key.
 */
using System;
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Server.Domain.Dto
{
    public class VerifyRelayDto
    {
        private RelayAccessibilty _relayAccessibilty;
        private string _message;
        /// <summary>
        /// Nullable, so "no key" stays distinct from Guid.Empty; a new instance holds null until
        /// AgentKey is set.
        /// </summary>
        private Guid? _agentKey;

        public VerifyRelayDto()
        {
            
        }

        public RelayAccessibilty RelayAccessibilty
        {
            get { return _relayAccessibilty; }
            set { _relayAccessibilty = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public Guid? AgentKey
        {
            get { return _agentKey; }
            set { _agentKey = value; }
        }
    }
}
