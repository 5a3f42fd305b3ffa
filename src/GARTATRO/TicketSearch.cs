using System;
using System.IO;
using System.Linq;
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

        /// <summary>Takes the deleted tickets out of the index (documents by their ticketid), when there is one.</summary>
        public static void PushRecordsToDelete(int[] ticketIds)
        {
            PushRecordsToDelete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "tickets_index"), ticketIds);
        }

        internal static void PushRecordsToDelete(string indexPath, int[] ticketIds)
        {
            if (!System.IO.Directory.Exists(indexPath) || !System.IO.Directory.EnumerateFiles(indexPath, "segments*").Any())
            {
                return;
            }
            using (FSDirectory directory = FSDirectory.Open(new DirectoryInfo(indexPath), new SimpleFSLockFactory()))
            using (var writer = new IndexWriter(directory, new IndexWriterConfig(LuceneVersion.LUCENE_48, null) { OpenMode = OpenMode.APPEND }))
            {
                writer.DeleteDocuments(ticketIds.Select(id => new Term("ticketid", id.ToString())).ToArray());
                writer.Commit();
            }
        }
    }
}
