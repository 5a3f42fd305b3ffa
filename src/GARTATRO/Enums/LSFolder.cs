namespace GARTATRO.Enums
{
    /// <summary>The site's folders that uploaded files are kept in; FolderMethods.GetPath gives each one's path.</summary>
    public enum LSFolder
    {
        HelpdeskFiles,
        HelpdeskLogo,
        HelpdeskTemplateFiles,
        LicenseDocs
    }
}
