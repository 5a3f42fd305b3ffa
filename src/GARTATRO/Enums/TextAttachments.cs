namespace GARTATRO.Enums
{
    /// <summary>
    /// The kinds of attachment handed to GlobalActions.SaveTextAttachments: images dragged into
    /// the text (ParseNonNoteImages' result), the request's uploaded files, and the number of
    /// inline attachments the form sent.
    /// </summary>
    public enum TextAttachments
    {
        Dragged,
        FileCollection,
        Inline
    }
}
