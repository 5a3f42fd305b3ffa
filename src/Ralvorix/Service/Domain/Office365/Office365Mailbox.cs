/*
 * Holds one mailbox of an organization as flat strings. Its property names match the objects
 * emitted by Office365Scripts.Mailboxes, where EmailAddresses is a ', '-joined list of non-primary
 * addresses.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Office365
{
    [ComVisibleAttribute(false)]
    public class Office365Mailbox : IEntity
    {
        public int Id { get; set; }
        public int OrganizationId { get; set; }

        public string DisplayName { get; set; }
        public string PrimaryEmail { get; set; }
        public string EmailAddresses { get; set; }
        public string Alias { get; set; }
        public string RecipientType { get; set; }
        public string RecipientTypeDetails { get; set; }
        public string UserPrincipalName { get; set; }
        public string Identity { get; set; }
    }
}
