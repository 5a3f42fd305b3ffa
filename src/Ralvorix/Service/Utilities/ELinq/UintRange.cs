namespace Ralvorix.Service.Utilities.ELinq
{
    public class UintRange : RangeBase<uint>
    {
        public UintRange(uint start, uint end) : base(start, end)
        {
        }

        public UintRange(uint numberOfElements) : base(numberOfElements == 0 ? 1u : 0u, numberOfElements == 0 ? 0u : numberOfElements - 1)
        {
        }

        protected override uint Next(uint current)
        {
            var next = current + 1;
            return next;
        }

        public override bool Contains(uint item)
        {
            var contains = Start <= item && item <= End;
            return contains;
        }
    }
}
