/*
 * Pairs a form-field name with its text value; the value is set once through the constructor's
 * private SetData and has no public setter, while Name can still be changed.
 */
using System.Security.Cryptography;

namespace Ralvorix.Echo.Client.SA.InternalCommunication
{
    public class ParameterPart
    {
        private string _data;
        private string _name;

        public ParameterPart(string name, string data)
        {
            Name = name;
            SetData(data);
        }

        public string Data
        {
            get
            {
                return _data;
            }
        }
        private void SetData(string value)
        {
            this._data = value;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
