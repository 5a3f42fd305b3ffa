/*
 * Defines an ApplicationException that carries, besides its Message, a list of ExceptionMessage
 * entries. Static factories return preset instances for common domain errors, such as unknown or
 * disabled companies, assets and asset groups. The single-string constructor puts that string into
 * both Message and the list. The params constructor keeps the root message only in Message and
 * copies the given entries into the list. HasErrors reports whether the list has any entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvorix.Echo.Server.Domain
{
    public class EchoException : ApplicationException
    {
        private List<ExceptionMessage> _messages;

        public EchoException(string message)
            : base(message)
        {
            // Seeding the list with the message makes HasErrors true for every exception built
            // here, which includes every factory below.
            Messages = new List<ExceptionMessage> {new ExceptionMessage(message)};
        }

        public EchoException(string rootMessage, params ExceptionMessage[] messages)
            : base(rootMessage)
        {
            // A null array becomes an empty list: new EchoException("x", null) binds here and
            // leaves HasErrors false. new EchoException("x") alone binds to the single-string
            // constructor instead.
            Messages = messages?.ToList() ?? new List<ExceptionMessage>();
        }

        public List<ExceptionMessage> Messages
        {
            get { return _messages; }
            set { _messages = value; }
        }

        public bool HasErrors
        {
            // Requires Messages to be non-null, because the setter accepts null and Any would then
            // throw ArgumentNullException.
            get { return Messages.Any(); }
        }

        public static EchoException AssetDoesNotExists()
        {
            return new EchoException("Trying to add an asset group to an asset that doen't exists.");
        }

        public static EchoException CompanyIsNotValid(Guid companyId)
        {
            // The Guid is appended in its default format, so the message ends with the
            // 36-character hyphenated id.
            return new EchoException("Company does not exist with id: " + companyId);
        }

        public static EchoException CompanyIsNotEnabled(Guid companyId)
        {
            return new EchoException("Company is not enabled. You cannot add, edit or update scans for this company. Company id: " + companyId);
        }

        public static EchoException EntityDoesNotExist(string entityName)
        {
            return new EchoException("Trying to update an unexisting " + entityName);
        }

        public static EchoException AssetIsNotEnabled()
        {
            return new EchoException("Asset is not enabled. You cannot edit or update scans for this asset");
        }

        public static EchoException InstallerNotFoundForVersion(string version)
        {
            return new EchoException("Installer not found for version " + version);
        }

        public static EchoException EnitityNotRelatedToCompany()
        {
            return new EchoException("Entity is not related the requested company.");
        }

        public static EchoException CompanyHasNoDefaultGroupAvailable()
        {
            return new EchoException("Company has no default Group available to save asset.");
        }

        public static EchoException AssetGroupDoesNotExists()
        {
            return new EchoException("Invalid asset group.");
        }

        public static EchoException CompanyDoesNotExist()
        {
            return new EchoException("Unknown company.");
        }
        public static EchoException AssetGroupCannotBeDeleted()
        {
            return new EchoException("AssetGroup could not be deleted.");
        }

        public static EchoException AgentIsNotValid(Guid agentKey)
        {
            return new EchoException("Company does not exist for agentkey: " + agentKey);
        }

        public static EchoException AgentIsNotEnabled(Guid agentKey)
        {
            return new EchoException("Company is not enabled. You cannot add, edit or update scans for this company. Agent key: " + agentKey);
        }
    }
}
