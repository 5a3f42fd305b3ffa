/*
 * Stores one comment text on an asset by id, with the name of whoever added it.
 */
namespace Ralvorix.Service.Domain
{
    public class AssetComment
    {
        public int CommentId { get; set; }

        public int AssetId { get; set; }

        public string Comment { get; set; }

        public string AddedBy { get; set; }
    }
}
