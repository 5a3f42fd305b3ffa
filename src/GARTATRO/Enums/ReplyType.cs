using System.ComponentModel;

namespace GARTATRO.Enums
{
    /// <summary>
    /// When an outgoing e-mail template is sent (htblemailtemplates.replytype, the template
    /// form's autoreplyoptions); the description is what the templates table shows.
    /// </summary>
    public enum ReplyType
    {
        [Description("New ticket")]
        NewTicket = 1,
        [Description("New note")]
        NewNote = 2
    }
}
