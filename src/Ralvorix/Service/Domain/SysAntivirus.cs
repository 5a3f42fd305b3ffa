/*
 * Wraps one antivirus product name; ToString returns that name, or null when it is unset.
 */
namespace Ralvorix.Service.Domain
{
    public class SysAntivirus
    {
        public string Software { get; set; }

        public override string ToString()
        {
            return this.Software;
        }
    }
}
