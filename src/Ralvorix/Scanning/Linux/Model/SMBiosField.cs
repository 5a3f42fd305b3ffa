using System;
using Ralvorix.Scanning.Linux.Enums;

namespace Ralvorix.Scanning.Linux.Model
{
    public class SMBiosField
    {
        /// <summary> Keys of the processor fields that the scan reads. </summary>
        public const string ProcessorFamily = "Family", Manufacturer = "Manufacturer", Version = "Version";
        /// <summary> The DMI type whose records give this field. </summary>
        public DmiType Type { get; set; }
        string _value;
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public virtual string Value{get{return _value;}set{_value=value;}}
        string _biosName;
        /// <summary>
        /// Gets the name of the bios.
        /// </summary>
        /// <value>
        /// The name of the bios.
        /// </value>
        public string BiosName{get{return _biosName;}}
        /// <summary>
        /// Initializes a new instance of the <see cref="SMBiosField" /> class.
        /// </summary>
        /// <param name="biosname">The biosname.</param>
        /// <param name="maxLength">Length of the maximum.</param>
        public SMBiosField(string biosname, int maxLength)
        {
            // Name and maximum length are fixed here; neither has a public setter.
            SetBiosName(biosname);
            SetMaxLength(maxLength);
        }
        
        
        private void SetBiosName(string biosName)
        {
            _biosName = biosName;
        }
        int _maxLength;
        /// <summary>
        /// Gets the maximum length.
        /// </summary>
        /// <value>
        /// The maximum length.
        /// </value>
        public int MaxLength{get{return _maxLength;}}
        
        
        private void SetMaxLength(int maxLength)
        {
            _maxLength = maxLength;
        }
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Reads through the virtual Value property, so a subclass override decides what gets
            // printed. This returns null while no value has been assigned.
            return Value;
        }
    }
}
