using System;
using System.IO;

namespace com.mivenia.framework.common
{
    public static class Io
    {
        /// <summary>
        /// Full path of a file in the folder "mivenia" of the user's documents, which is created
        /// when missing.
        /// </summary>
        public static string GetFileNameInMiveniaDocuments(string fileName)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "mivenia");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }
    }
}
