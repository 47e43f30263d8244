/*
 * Produces random codes from a cryptographic random number generator: raw bytes are
 * Base64-encoded, '+' and '/' are replaced with letters, and the text is upper-cased unless
 * forceUpperCase is false. Every byte count is a multiple of three, so Base64 adds no '=' padding
 * and gives exactly four characters per three bytes: 9 bytes give 12 characters, 12 give 16, 15
 * give 20 and 18 give 24. The collection method repeats the 16-character recipe.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Common.Helpers
{
    public static class CodeGenHelper
    {
        public static string GetRandom12String(bool forceUpperCase = true)
        {
            using (var provider = RandomNumberGenerator.Create())
            {
                var bytes = new byte[9];
                provider.GetBytes(bytes);
                // Replacing '+' with 'x' and '/' with 'l' leaves only letters and digits in the
                // code.
                var random = Convert.ToBase64String(bytes).Replace("+", "x").Replace("/", "l");

                // Upper-casing merges the two cases of each letter, so distinct byte sequences can
                // give the same code; it also turns the replacement 'l' into 'L'.
                return forceUpperCase ? random.ToUpper() : random;
            }
        }

        public static string GetRandom16String(bool forceUpperCase = true)
        {
            using (var provider = RandomNumberGenerator.Create())
            {
                var bytes = new byte[12];
                provider.GetBytes(bytes);
                return forceUpperCase ? Convert.ToBase64String(bytes).Replace("+", "x").Replace("/", "l").ToUpper() : Convert.ToBase64String(bytes).Replace("+", "x").Replace("/", "l");
            }
        }

        public static string GetRandom20String(bool forceUpperCase = true)
        {
            using (var provider = RandomNumberGenerator.Create())
            {
                var bytes = new byte[15];
                provider.GetBytes(bytes);
                return forceUpperCase ? Convert.ToBase64String(bytes).Replace("+", "x").Replace("/", "l").ToUpper() : Convert.ToBase64String(bytes).Replace("+", "x").Replace("/", "l");
            }
        }

        /// <summary>
        /// quantity is a short; zero or a negative value gives an empty list, and the codes are not
        /// compared with each other for duplicates.
        /// </summary>
        public static IEnumerable<string> GetRandom16StringCollection(short quantity, bool forceUpperCase = true)
        {
            var result = new List<string>();
            for (int i = 0; i < quantity; i++)
            {
                // A new generator is created and disposed for each code in the loop.
                using (var provider = RandomNumberGenerator.Create())
                {
                    var bytes = new byte[12];
                    provider.GetBytes(bytes);
                    result.Add(forceUpperCase ? Convert.ToBase64String(bytes).Replace("+", "x").Replace("/", "l").ToUpper() : Convert.ToBase64String(bytes).Replace("+", "x").Replace("/", "l"));
                }
            }

            return result;
        }

        public static string GetRandom24String(bool forceUpperCase = true)
        {
            using (var provider = RandomNumberGenerator.Create())
            {
                var bytes = new byte[18];
                provider.GetBytes(bytes);
                return forceUpperCase ? Convert.ToBase64String(bytes).Replace("+", "x").Replace("/", "l").ToUpper() : Convert.ToBase64String(bytes).Replace("+", "x").Replace("/", "l");
            }
        }
    }
}
