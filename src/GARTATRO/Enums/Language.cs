namespace GARTATRO.Enums
{
    /// <summary>The languages of the web console's texts, as stored in htblusers.language (htbllanguages.languageid).</summary>
    public enum Language
    {
        Eng = 1,
        Dut = 2,
        Ger = 3,
        Fre = 4,
        Spa = 5
    }
}
