/*
 * Holds one string key and one string value; either may be null, and nothing here enforces unique
 * keys.
 */
namespace Ralvorix.Echo.Server.Domain.Model
{
    public class DataItem
    {
        private string _key;
        private string _value;

        public DataItem()
        {

        }

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
