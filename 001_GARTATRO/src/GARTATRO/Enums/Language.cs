namespace GARTATRO.Enums
{
    /// <summary>The languages of the web console's texts, as stored in htblusers.language.</summary>
    public enum Language
    {
        Eng = 1
    }
}
