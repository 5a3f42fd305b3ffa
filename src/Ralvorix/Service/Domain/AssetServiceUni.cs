/*
 * Describes one distinct service by name, path, account and hash, and lists the AssetService rows
 * linked to it.
 */
namespace Ralvorix.Service.Domain
{
    using System.Collections.Generic;

    public class AssetServiceUni
    {
        public int ServiceUniqueId { get; set; }

        public string Caption { get; set; }

        public string Name { get; set; }

        public string PathName { get; set; }

        public string StartName { get; set; }

        public string Hash { get; set; }

        /// <summary>
        /// Starts as an empty list, so it reads as empty rather than null until replaced.
        /// </summary>
        public List<AssetService> AssetServices { get; set; } = new List<AssetService>();
    }
}
