/*
 * Builds a new blob name from a file name, keeping only its extension.
 */
using Common.Enums;
using System;

namespace Common.Extensions
{
    public static class ExtendString
    {
        public static string GetRandomBlobName(this string fileName)
        {
            var fileExtention = System.IO.Path.GetExtension(fileName);
            // A fresh GUID makes each name distinct even for the same input; Path.GetExtension
            // keeps the dot and gives an empty string when there is no extension.
            return $"{DateTime.Now.Ticks:10}_{Guid.NewGuid()}{fileExtention}";
        }
    }
}
