namespace GARTATRO.Models
{
    /// <summary>One value of a help desk custom field (htblcustomfieldvalues); Name is its text.</summary>
    public class CustomFieldValue
    {
        public int CustomFieldValueID { get; set; }
        public string Name { get; set; }

        public CustomFieldValue Clone()
        {
            return (CustomFieldValue)MemberwiseClone();
        }
    }
}
