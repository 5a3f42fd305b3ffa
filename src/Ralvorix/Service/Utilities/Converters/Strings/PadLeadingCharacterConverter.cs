/*
 * Left-pads a string with a fixed character up to a target length. Strings already at or above
 * that length are left as they are.
 */
namespace Ralvorix.Service.Utilities.Converters.Strings
{
    public class PadLeadingCharacterConverter : IConverter<string>
    {
        private readonly int targetLength;
        private readonly char spacer;

        public PadLeadingCharacterConverter(char character, int length)
        {
            spacer = character;
            targetLength = length;
        }

        public string Convert(string s)
        {
            if (s == null)
            {
                return null;
            }

            // When the string is already long enough, the count is zero or negative and the loop
            // is skipped, so nothing is truncated. Example: '0' with length 5 turns "42" into
            // "00042"; null stays null.
            int spacerCount = targetLength - s.Length;
            for (int i = 0; i < spacerCount; i++)
            {
                s = spacer + s;
            }

            return s;
        }
    }
}
