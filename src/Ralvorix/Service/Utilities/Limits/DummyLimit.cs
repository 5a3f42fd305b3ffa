/*
 * Limit whose answer is fixed at construction and does not depend on any count.
 */
namespace Ralvorix.Service.Utilities.Limits
{
    public class DummyLimit : ILimit
    {
        private readonly bool _result;

        public DummyLimit(bool result)
        {
            _result = result;
        }

        public bool IsOverLimit()
        {
            return _result;
        }
    }
}
