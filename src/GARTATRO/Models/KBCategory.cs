using System.Collections.Generic;

namespace GARTATRO.Models
{
    /// <summary>
    /// A knowledge base category (htblknowledgebasecategories): UserAccess restricts it for users,
    /// TeamAccess holds per team (htblknowledgebasecategoriesteams) whether the team's agents may see it.
    /// </summary>
    public class KBCategory
    {
        public int KBCatergoryID { get; set; }
        public bool UserAccess { get; set; }
        public Dictionary<int, bool> TeamAccess { get; set; } = new Dictionary<int, bool>();

        internal KBCategory Clone()
        {
            return new KBCategory { KBCatergoryID = KBCatergoryID, UserAccess = UserAccess, TeamAccess = new Dictionary<int, bool>(TeamAccess) };
        }
    }
}
