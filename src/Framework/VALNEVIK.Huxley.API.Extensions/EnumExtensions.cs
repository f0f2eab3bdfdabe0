/*
 * Gives an enum value's display text from its Description attribute, e.g.
 * KnownCompanyProperty.PayFrequency gives "PayFreq".
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace VALNEVIK.Huxley.API.Extensions
{
    public static class EnumExtensions
    {
        public static string GetEnumDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            // For a value with no matching name, such as 5, ToString gives "5", GetField finds
            // nothing, and "5" is returned.
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}
