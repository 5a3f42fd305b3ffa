/*
 * Name and text value pair; Data can only be set through the constructor, while Name stays
 * publicly writable.
 */
namespace Ralvorix.Service.Utilities
{
    public class ParameterPart
    {
        public ParameterPart(string name, string data)
        {
            Name = name;
            Data = data;
        }

        private string _data;

        public string Data
        {
            get { return _data; }
            private set { _data = value; }
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

    }
}
