namespace GARTATRO.Service
{
    /// <summary>The body sent to the licence API's "activate": the key and this installation's id.</summary>
    public class SubmitLicenseRequestDto
    {
        public string key { get; set; }
        public string installid { get; set; }
    }
}
