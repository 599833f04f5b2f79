/*
 * Static guards that throw when a precondition fails: a null or empty string and a false condition
 * give ArgumentException, a null object gives ArgumentNullException, and a missing file gives
 * FileNotFoundException carrying the path.
 */
using System;
using System.IO;

namespace com.mivenia.framework.common
{
    /// <summary>
    /// Checks of a method's preconditions; a failed check throws.
    /// </summary>
    public static class Assert
    {
        public static void AssertNotNullOrEmpty(string value, string message)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(message);
            }
        }

        public static void AssertNotNull(object value, string message)
        {
            if (value == null)
            {
                // The text goes in as the exception's parameter name, so it shows where the
                // parameter name would.
                throw new ArgumentNullException(message);
            }
        }

        public static void AssertTrue(bool condition, string message)
        {
            if (!condition)
            {
                throw new ArgumentException(message);
            }
        }

        public static void AssertFileExists(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Datei existiert nicht: " + path, path);
            }
        }
    }
}
