/*
 * Turns enum values into display text by reading a DescriptionAttribute on the matching enum
 * field, falling back to the value's name, and pairs each value of an enum type with that text as
 * ValueDescription objects for binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Brironix.DMT.UI
{
    public static class EnumHelper
    {
        //Gets the Description attribute value for enum, if no attribute present returns enum.ToString
        public static string Description(this Enum eValue)
        {
            // Looks up the field whose name equals the value's name; only the first
            // DescriptionAttribute found on it is used.
            var nAttributes = eValue.GetType().GetField(eValue.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (!nAttributes.Any())
            {
                return eValue.ToString();
            }

            var description = nAttributes.First() as DescriptionAttribute;
            if (description != null)
                return description.Description;

            return eValue.ToString();
        }

        //Gets List of Enum values and corresponding attribute
        public static IEnumerable<ValueDescription> GetAllValuesAndDescriptions<TEnum>() where TEnum : struct, IConvertible, IComparable, IFormattable
        {
            // The generic constraints still admit non-enum structs such as int, so this runtime
            // check rejects them.
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("TEnum must be an Enumeration type");
            }
            return Enum.GetValues(typeof(TEnum)).Cast<Enum>().Select(e => new ValueDescription(e, e.Description()));
        }
    }

    public class ValueDescription
    {
        public ValueDescription(Enum value, string description)
        {
            Value = value;
            Description = description;
        }

        public Enum Value { get; set; }
        public string Description { get; set; }
    }
}
