/*
 * Counts upward by one through an inclusive range of uint values.
 */
namespace Ralvorix.Service.Utilities.ELinq
{
    public class UintRange : RangeBase<uint>
    {
        public UintRange(uint start, uint end) : base(start, end)
        {
        }

        /// <summary>
        /// Zero elements gives Start 1 and End 0, an empty range; three elements gives 0 through 2.
        /// </summary>
        public UintRange(uint numberOfElements) : base(numberOfElements == 0 ? 1u : 0u, numberOfElements == 0 ? 0u : numberOfElements - 1)
        {
        }

        protected override uint Next(uint current)
        {
            return current + 1;
        }

        public override bool Contains(uint item)
        {
            return Start <= item && item <= End;
        }
    }
}
