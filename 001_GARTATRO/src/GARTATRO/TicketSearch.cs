using System;
using System.IO;
using Lucene.Net.Index;
using Lucene.Net.Store;
using Lucene.Net.Util;

namespace GARTATRO
{
    /// <summary>The help desk tickets' Lucene index (App_Data/tickets_index).</summary>
    public static class TicketSearch
    {
        /// <summary>
        /// At start no writer is open: a write lock left by a stopped site is removed. The lock is
        /// looked at as a file (SimpleFSLockFactory), so a leftover write.lock counts as held.
        /// </summary>
        public static void OpenLocks()
        {
            OpenLocks(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "tickets_index"));
        }

        /// <summary>Removes the tickets' documents (field "ticketid") from the index, when there is one.</summary>
        public static void PushRecordsToDelete(int[] ticketids)
        {
            string indexPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "tickets_index");
            if (ticketids.Length == 0 || !System.IO.Directory.Exists(indexPath))
            {
                return;
            }
            using (FSDirectory directory = FSDirectory.Open(new DirectoryInfo(indexPath), new SimpleFSLockFactory()))
            using (var writer = new IndexWriter(directory, new IndexWriterConfig(LuceneVersion.LUCENE_48, null)))
            {
                foreach (int ticketid in ticketids)
                {
                    writer.DeleteDocuments(new Term("ticketid", ticketid.ToString()));
                }
                writer.Commit();
            }
        }

        internal static void OpenLocks(string indexPath)
        {
            if (!System.IO.Directory.Exists(indexPath))
            {
                return;
            }
            using (FSDirectory directory = FSDirectory.Open(new DirectoryInfo(indexPath), new SimpleFSLockFactory()))
            {
                if (IndexWriter.IsLocked(directory))
                {
                    IndexWriter.Unlock(directory);
                }
            }
        }
    }
}
