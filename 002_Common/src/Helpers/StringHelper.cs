/*
 * Tidies a comma-separated string: collapses doubled commas, puts a space after each comma and
 * drops one leading comma.
 */
using System;

namespace Common.Helpers
{
    public static class StringHelper
    {
        public static string RemoveCommas(string commaRemoval)
        {
            // Two passes reduce runs of commas: ",,,,a" becomes ",,a", then ",a", then ", a", and
            // the leading comma is cut below to give " a". A null argument throws here.
            commaRemoval = commaRemoval.Replace(",,", ",").Replace(",,",",").Replace(",", ", ");

            if (commaRemoval.StartsWith(","))
                commaRemoval = commaRemoval.Substring(1);

            return commaRemoval;
        }
    }
}
