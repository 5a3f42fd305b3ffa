namespace GARTATRO.Enums
{
    /// <summary>
    /// The help desk texts whose embedded images GlobalActions.ParseNonNoteImages takes out and
    /// SaveTextAttachments keeps as files: ticket templates, knowledge base articles, outgoing
    /// e-mail templates and the global e-mail signature.
    /// </summary>
    public enum TextType
    {
        Template,
        Knowledgebase,
        EmailTemplate,
        GlobalFooter
    }
}
