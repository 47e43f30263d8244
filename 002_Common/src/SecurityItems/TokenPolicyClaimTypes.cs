/*
 * Claim-related values: an empty static dictionary for claim values and one action claim name
 * constant.
 */
using System;
using System.Collections.Generic;

namespace Common.SecurityItems
{
    public class TokenPolicyClaimTypes
    {
        /// <summary>
        /// static readonly fixes only the reference; the shared dictionary's entries can still be
        /// added or changed at run time.
        /// </summary>
        public static readonly Dictionary<string, string> ClaimValues = new Dictionary<string, string>()
        {
            
        };

        public const string ActionCanCreateClient = "Action:CanCreateClient";
    }
}
