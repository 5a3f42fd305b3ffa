/*
 * Keeps one Lucene document per knowledge base article in step with the database. Each call opens
 * the index directory under App_Data with its own writer, reads the article's rows, replaces or
 * deletes its document, and commits before disposing the writer.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Store;
using Lucene.Net.Util;

namespace GARTATRO.CF
{
    /// <summary>The knowledge base's articles in its Lucene index (App_Data/kbs_index, see KBSearch).</summary>
    public static class KnowledgebaseActions
    {
        /// <summary>
        /// (Re)writes the article's document (field "kbid"): its title and text in every language,
        /// the text without its HTML tags; an article whose row is gone leaves the index.
        /// </summary>
        public static void AddKBToLucene(int kbid)
        {
            string indexPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "kbs_index");
            // SimpleFSLockFactory guards the index with a lock file. A second writer opened on the
            // same directory at the same time cannot obtain the lock.
            using (FSDirectory directory = FSDirectory.Open(new DirectoryInfo(indexPath), new SimpleFSLockFactory()))
            using (var writer = new IndexWriter(directory, new IndexWriterConfig(LuceneVersion.LUCENE_48, new StandardAnalyzer(LuceneVersion.LUCENE_48))))
            {
                var term = new Term("kbid", kbid.ToString());
                // Returns the main article row plus one row per translation. The result is empty
                // only when neither table has a row for this kbid.
                using (DataTable texts = DB.ExecuteDataset("SELECT name, message FROM htblknowledgebase WHERE kbid = @p1 UNION ALL SELECT name, message FROM htblknowledgebaseLang WHERE kbid = @p1",
                    DB.NewDBParameter("@p1", kbid)))
                {
                    if (texts.Rows.Count == 0)
                    {
                        writer.DeleteDocuments(term);
                    }
                    else
                    {
                        // StringField is not tokenized, so the exact kbid term used in
                        // UpdateDocument and DeleteDocuments matches this field.
                        var document = new Document { new StringField("kbid", kbid.ToString(), Field.Store.YES) };
                        foreach (DataRow row in texts.Rows)
                        {
                            document.Add(new TextField("name", Utils.FixDbNull<string>(row["name"]) ?? "", Field.Store.YES));
                            // Tags are replaced by a space so the words on either side stay apart.
                            // For example, "<p>Reset</p><p>password</p>" becomes " Reset  password
                            // ". The text is indexed but not stored.
                            document.Add(new TextField("message", Regex.Replace(Utils.FixDbNull<string>(row["message"]) ?? "", "<[^>]*>", " "), Field.Store.NO));
                        }
                        // Deletes every document holding the term, then adds this one, so repeated
                        // calls leave a single document per article.
                        writer.UpdateDocument(term, document);
                    }
                }
                writer.Commit();
            }
        }
    }
}
