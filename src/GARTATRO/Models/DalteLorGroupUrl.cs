using System;

namespace GARTATRO.Models
{
    /// <summary>A scanning server of a DalteLor group (tblDalteLorGroupUrl), in Sortorder.</summary>
    public class DalteLorGroupUrl
    {
        public Guid DalteLorGroupID { get; set; }
        public int Sortorder { get; set; }
        public string ServerName { get; set; }
    }
}
