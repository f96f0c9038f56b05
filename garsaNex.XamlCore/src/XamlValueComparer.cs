using System;
using System.Linq;
using garsaNex.Core.Converters;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Defines methods to compare xaml common simple values like int, string, double...
    /// This class uses primitive converters to get comparable values in certain cases.
    /// </summary>
    public static class XamlValueComparer
    {
        public static bool IsEqual(object leftValue, object rightValue)
        {
            // If both values are null return true.
            if (leftValue == null && rightValue == null)
            {
                return true; ;
            }

            // If both values reference the same object return true.
            if (ReferenceEquals(leftValue, rightValue))
            {
                return true;
            }

            // If either value is null, but not both, return false.
            if (leftValue == null ^ rightValue == null)
            {
                return false;
            }

            // Are values of the same type.
            if (leftValue.GetType() != rightValue.GetType())
            {
                // If type does not match, check whether primitive converters support a conversion.
                var leftConverter = Core.Converters.PrimitiveConverterFactory.GetConverter(rightValue, leftValue.GetType());
                // Both directions are looked up, but the left type wins: the right value is
                // converted to the left type when possible, and only otherwise the left value to
                // the right type.
                var rightConverter = Core.Converters.PrimitiveConverterFactory.GetConverter(leftValue, rightValue.GetType());

                if(leftConverter != null)
                {
                    // Try convert from the right to the left hand side.
                    rightValue = leftConverter.Convert(rightValue);
                }
                else if(rightConverter != null)
                {
                    // Try convert from the left to the right hand side.
                    leftValue = rightConverter.Convert(leftValue);
                }
            }

            // This is checked again because a conversion may have failed or produced another type;
            // unequal types fall through to false.
            if (leftValue.GetType() == rightValue.GetType()) // The types match
            {
                // CompareTo returning zero counts as equal, so 1.0 and 1.00 match; when the right
                // value is not comparable, the As call decides the outcome.
                if(leftValue is IComparable)
                {
                    // IComparable implementation available.
                    return leftValue.As<IComparable>().CompareTo(rightValue.As<IComparable>()) == 0;
                }

                // Value types without IComparable, such as enums, fall back to Equals.
                if(leftValue.GetType().IsValueType)
                {
                    // The primitve type has no iComparable implemented, but it's a ValueType e.g. Enum
                    return leftValue.Equals(rightValue);
                }

                // Check whether this primitive type can be converted to a string
                // and whether those strings can be compared.
                var converter = Core.Converters.PrimitiveConverterFactory.GetConverter<string>(leftValue);

                // Reference types of the same type with a string converter compare by their text,
                // using the left value's converter for both sides.
                if(converter != null)
                {
                    // Convert both values to strings by using the converter.
                    var text1 = converter.Convert<string>(leftValue);
                    var text2 = converter.Convert<string>(rightValue);

                    return Equals(text1, text2);
                }
            }

            // No comparer found, like LinearGradientBrush, Geometry...
            return false;
        }
    }
}
