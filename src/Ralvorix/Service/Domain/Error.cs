/*
 * Records one scan error: a type number, the message text and the server that reported it.
 */
namespace Ralvorix.Service.Domain
{
    public class Error
    {
        public int ErrorId { get; set; }

        public int ErrorType { get; set; }

        public string Errormsg { get; set; }

        public string Scanserver { get; set; }

        public Error() { }

        /// <summary>
        /// Stores the ScanningErrorType enum as its int value in ErrorType; ErrorId is left at 0.
        /// </summary>
        public Error(ScanningErrorType errorType, string errormsg, string scanserver)
        {
            ErrorType = (int)errorType;
            Errormsg = errormsg;
            Scanserver = scanserver;
        }
    }
}
