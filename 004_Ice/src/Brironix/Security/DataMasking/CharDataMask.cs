using System;

namespace Brironix.Security.DataMasking
{
    /// <summary>
    /// A simple implementation of a DataMask that can be applied atop any rawData by
    /// keeping a fixed number of characters (padding) from the start and end and inserting a specified number of mask chars in the middle.
    /// Eg. Using padding of 0 and a mask char of '*' and mask char repeat of 10 can be used anywhere a string (ie. rawData) is required
    /// to hide all the content of a more sensitive object and replace it with a faux mask char string: eg. "**********"
    /// The added value of this data mask is two-fold:
    /// 1. The string is altered enough that original sensitive data is lost / that the length of the source is impossible to deduce...
    /// 2. The altered string can be recognised as masked by looking for the mask char...
    /// </summary>
    public class CharDataMask : IDataMask, IEquatable<CharDataMask>
    {
        private readonly Lazy<string> maskConstantString;

        public CharDataMask(ushort leftPadding, ushort rightPadding, char maskChar, ushort maskCharRepeat)
        {
            LeftPadding = leftPadding;
            RightPadding = rightPadding;
            MaskChar = maskChar;
            MaskCharRepeat = maskCharRepeat;
            maskConstantString = new Lazy<string>(() => new string(MaskChar, MaskCharRepeat));
        }

        public ushort LeftPadding { get; }

        public ushort RightPadding { get; }

        public char MaskChar { get; }

        public ushort MaskCharRepeat { get; }

        public string Apply(string rawData)
        {
            // Null, empty or unpadded input always returns the fixed mask, so Apply never returns
            // null and never reveals the input length.
            if (string.IsNullOrEmpty(rawData) || (LeftPadding == 0 && RightPadding == 0))
            {
                return maskConstantString.Value; //pregenerated the masked string once, and reuse if we can
            }

            int length = rawData.Length;

            // Input no longer than both paddings together is fully masked. Past this check length
            // - RightPadding > LeftPadding, so the edge loops below stay in range and never
            // overlap.
            if (length <= LeftPadding + RightPadding)
            {
                return maskConstantString.Value; //pregenerated the masked string once, and reuse if we can
            }

            // Each edge is all-or-nothing: the full padding is kept if any character in it is not
            // a space, otherwise none of that edge is kept.
            int foundLeftPad = 0;
            if (LeftPadding > 0)
            {
                // Only the space character counts as blank here; tabs and other whitespace count
                // as content.
                for (int l = 0; l < LeftPadding; l++) //if we find any nonwhitespace char in base of string, keep the whole left padding...
                {
                    if (rawData[l] != ' ')
                    {
                        foundLeftPad = LeftPadding; //SUCCESS!
                        break;
                    }
                }
            }

            int foundRightPad = 0;
            if (RightPadding > 0)
            {
                for (int r = length - RightPadding; r < length; r++) //if we find any nonwhitespace char in end of string, keep the whole right padding...
                {
                    if (rawData[r] != ' ')
                    {
                        foundRightPad = RightPadding; //SUCCESS!
                        break;
                    }
                }
            }

            if (foundLeftPad == 0 && foundRightPad == 0)
            {
                return maskConstantString.Value; //pregenerated the masked string once, and reuse if we can
            }

            // The middle always holds exactly MaskCharRepeat mask chars, whatever the input
            // length. With paddings 2 and 2, '*' and 4 repeats, "1234567890" becomes "12****90".
            char[] resultChars = new char[foundLeftPad + foundRightPad + MaskCharRepeat];
            int resultCharsIndex = 0;

            for (int padStart = 0; padStart < foundLeftPad; padStart++)
            {
                resultChars[padStart] = rawData[padStart];
            }

            resultCharsIndex = foundLeftPad;
            for (int i = 0; i < MaskCharRepeat; i++)
            {
                resultChars[resultCharsIndex++] = MaskChar;
            }

            for (int padEnd = length - foundRightPad; padEnd < length; padEnd++)
            {
                resultChars[resultCharsIndex++] = rawData[padEnd];
            }

            return new string(resultChars);
        }

        /// <summary>
        /// One occurrence of MaskChar anywhere is enough, so unmasked text that happens to contain
        /// it also returns true.
        /// </summary>
        public bool IsApplied(string textData)
        {
            if (string.IsNullOrEmpty(textData))
            {
                return false; //cant get a mask on nothing...
            }

            for (int i = 0; i < textData.Length; i++)
            {
                if (textData[i] == MaskChar)
                {
                    return true;
                }
            }

            return false;
        }

        public bool Equals(CharDataMask other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return LeftPadding == other.LeftPadding && RightPadding == other.RightPadding && MaskChar == other.MaskChar && MaskCharRepeat == other.MaskCharRepeat;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type match is required, so an instance of a derived type never equals a base
            // instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((CharDataMask)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = LeftPadding.GetHashCode();
                hashCode = (hashCode * 397) ^ RightPadding.GetHashCode();
                hashCode = (hashCode * 397) ^ MaskChar.GetHashCode();
                hashCode = (hashCode * 397) ^ MaskCharRepeat.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(CharDataMask left, CharDataMask right)
        {
            if (left is null)
            {
                return right is null;
            }

            if (right is null)
            {
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator !=(CharDataMask left, CharDataMask right)
        {
            return !(left == right);
        }
    }
}
