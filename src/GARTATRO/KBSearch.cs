using System;
using System.IO;

namespace GARTATRO
{
    /// <summary>The knowledge base's Lucene index (App_Data/kbs_index).</summary>
    public static class KBSearch
    {
        /// <summary>At start no writer is open: a write lock left by a stopped site is removed (as TicketSearch's).</summary>
        public static void OpenLocks()
        {
            TicketSearch.OpenLocks(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "kbs_index"));
        }
    }
}
