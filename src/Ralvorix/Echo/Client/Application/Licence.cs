/*
 * Licence check that accepts every caller: IsValid always returns true.
 */
namespace Ralvorix.Echo.Client.Application
{
    public class Licence 
    {
        public Licence()
        {

        }

        public bool IsValid()
        {
            return true;
        }
    }
}
