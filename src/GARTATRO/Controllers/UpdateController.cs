using GARTATRO.Enums;

namespace GARTATRO.Controllers
{
    /// <summary>
    /// Tells the scanning service which configuration parts changed. The service is not in the
    /// tree: each changed item is recorded with its time in tsysUpdateItems, for the service to read.
    /// </summary>
    public static class UpdateController
    {
        public static void Update(params UpdateItem[] items)
        {
            foreach (UpdateItem item in items)
            {
                if (DB.ExecuteNonQuery("UPDATE tsysUpdateItems SET Changed = GETDATE() WHERE Item = @item", DB.NewDBParameter("@item", (int)item)) == 0)
                    DB.ExecuteNonQuery("INSERT INTO tsysUpdateItems (Item, Changed) VALUES (@item, GETDATE())", DB.NewDBParameter("@item", (int)item));
            }
        }
    }
}
