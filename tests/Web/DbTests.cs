using System;
using System.Data.SqlServerCe;
using GARTATRO;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using Xunit;

namespace Tests.Web
{
    /// <summary>GARTATRO.DB over the SQL Server Compact stand-in, on a fresh SQLite file.</summary>
    [Collection("Web DB")]
    public class DbTests
    {
        public DbTests()
        {
            WebDb.Fresh("CREATE TABLE tblNotes (NoteID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT COLLATE NOCASE, Added DATETIME)");
        }

        [Fact]
        public void RoundTripThroughTheCompactStandIn()
        {
            int first, second;
            DB.ExecuteInsert("INSERT tblNotes (Name, Added) VALUES (@name, @added)", out first, DB.NewDBParameter("@name", "Printer"), DB.NewDBParameter("@added", new DateTime(2024, 3, 4)));
            DB.ExecuteInsert("INSERT tblNotes (Name, Added) VALUES (@name, GETDATE())", out second, DB.NewDBParameter("@name", "Scanner"));

            Assert.Equal(first + 1, second);
            Assert.Equal("Scanner", DB.ExecuteScalar("SELECT TOP 1 Name FROM tblNotes ORDER BY NoteID DESC"));
            Assert.InRange(DB.GetDBDate(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.Equal(1, DB.ExecuteScalar("SELECT COUNT(*) FROM tblNotes WHERE Added > GETDATE() - 1"));
            Assert.Equal("03/04/2024", DB.ExecuteScalar("SELECT CONVERT(nvarchar(24), Added, 101) FROM tblNotes WHERE NoteID = @id", DB.NewDBParameter("@id", first)));
            Assert.Equal(first, DB.ExecuteDataset("SELECT NoteID FROM tblNotes WHERE Name = @name", DB.NewDBParameter("@name", "PRINTER")).Rows[0]["NoteID"]);
        }

        [Fact]
        public void SqlErrorReachesTheCallerAsSqlCeException()
        {
            var ex = Assert.Throws<SqlCeException>(() => DB.ExecuteNonQuery("INSERT tblNotes (NoSuchColumn) VALUES (1)"));
            Assert.Contains("NoSuchColumn", ex.Message);
        }
    }
}
