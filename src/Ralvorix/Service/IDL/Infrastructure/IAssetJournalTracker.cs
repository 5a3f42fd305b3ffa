namespace Ralvorix.Service.IDL.Infrastructure
{
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// Records the row changes that the data layer makes into the asset journal.
    /// </summary>
    public interface IAssetJournalTracker
    {
        void AddToJournal(IDbCommand cmd);

        void RowUpdated(object sender, RowUpdatedEventArgs e);

        /// <summary>
        /// One entry for a batch of rows of a table deleted by their keys.
        /// </summary>
        void AddBulkDeleteToJournal(string table, IEnumerable<string> ids, IDbCommand command);
    }
}
