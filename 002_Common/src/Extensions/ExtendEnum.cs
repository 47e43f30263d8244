/*
 * Extension methods on Enum that read an attribute from the enum member through reflection.
 * Description, Category and DefaultValue each look up the member by its name, return the text of
 * the first matching attribute if there is one, and otherwise fall back to the member's name.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace Common.Extensions
{
    public static class ExtendEnum
    {
        public static string Description(this Enum en)
        {
            // A value with no single named member, such as an undefined number (ToString gives
            // "5") or a combination of flags (ToString gives "Read, Write"), makes GetMember
            // return an empty array, so the fallback name is returned.
            MemberInfo[] enumInfoArray = en.GetType().GetMember(en.ToString());
            if (enumInfoArray.Length > 0)
            {
                // inherit is false and only the first attribute found is used.
                var descriptionAttributes = enumInfoArray[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (descriptionAttributes.Length > 0)
                {
                    return ((DescriptionAttribute)descriptionAttributes[0]).Description;
                }
            }
            return en.ToString();
        }

        public static string Category(this Enum en)
        {
            MemberInfo[] enumInfoArray = en.GetType().GetMember(en.ToString());
            if (enumInfoArray.Length > 0)
            {
                var descriptionAttributes = enumInfoArray[0].GetCustomAttributes(typeof(CategoryAttribute), false);
                if (descriptionAttributes.Length > 0)
                {
                    return ((CategoryAttribute)descriptionAttributes[0]).Category;
                }
            }
            // Without a Category attribute the member name is returned, the same fallback as
            // Description.
            return en.ToString();
        }

        public static string DefaultValue(this Enum en)
        {
            MemberInfo[] enumInfoArray = en.GetType().GetMember(en.ToString());
            if (enumInfoArray.Length > 0)
            {
                var descriptionAttributes = enumInfoArray[0].GetCustomAttributes(typeof(DefaultValueAttribute), false);
                if (descriptionAttributes.Length > 0)
                {
                    // Unlike the other two methods, the attribute's Value is an object and is
                    // turned into text with its own ToString, so DefaultValue(5) gives "5".
                    return ((DefaultValueAttribute)descriptionAttributes[0]).Value.ToString();
                }
            }
            return en.ToString();
        }
    }
}
