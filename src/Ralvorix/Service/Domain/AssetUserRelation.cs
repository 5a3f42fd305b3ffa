/*
 * Links a user, by name and domain, to an asset, with a type, comments, optional start and end
 * dates, Ou and AdObjectId values and the asset itself.
 */
namespace Ralvorix.Service.Domain
{
    using System;

    public class AssetUserRelation
    {
        /// <summary>
        /// Sets nothing, so Lastchanged starts at DateTime.MinValue and the other properties keep
        /// their type defaults.
        /// </summary>
        public AssetUserRelation()
        {
        }

        public int Id { get; set; }

        public string Username { get; set; }

        public string Userdomain { get; set; }

        public int? AssetId { get; set; }

        public int? Type { get; set; }

        public string Comments { get; set; }

        public DateTime Lastchanged { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string Ou { get; set; }

        public int? AdObjectId { get; set; }

        public bool IsLocalUser { get; set; }

        public Asset Asset { get; set; }
    }
}
