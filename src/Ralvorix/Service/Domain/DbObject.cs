/*
 * Pairs a database object name with a query, a comment and a display name.
 */
namespace Ralvorix.Service.Domain
{
    public class DbObject
    {
        public string DbObjName { get; set; }
        public string Query { get; set; }
        public string Comment { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// This is nullable but starts as false, so it reads false unless set.
        /// </summary>
        public bool? HdOverseerOnly { get; set; } = false;
    }
}
