namespace GARTATRO.Service
{
    /// <summary>The licence API's answer to "activationurl": the page where a licence is activated.</summary>
    public class GetActivationUrlResponseDto
    {
        public string baseURL { get; set; }
    }
}
