namespace GARTATRO.WS
{
    /// <summary>Work on help desk texts that several pages and the site's start share.</summary>
    public static class GlobalActions
    {
        /// <summary>
        /// Start-up conversion of knowledge base files kept in an older version's form into the
        /// current one, before the KB articles are cached. That older form is not in this tree,
        /// and a database made from the site's schema holds no such files: there is nothing to convert.
        /// </summary>
        public static void KnowledgebaseFilesConversion()
        {
        }

        /// <summary>
        /// Start-up conversion of KB articles made from help desk tickets whose embedded images
        /// still point at the ticket, before the KB articles are cached. The older form is not in
        /// this tree, and a database made from the site's schema holds no such articles: there is
        /// nothing to convert.
        /// </summary>
        public static void HelpdeskTicketsToKnowledgebaseEmbeddedImagesConversion()
        {
        }
    }
}
