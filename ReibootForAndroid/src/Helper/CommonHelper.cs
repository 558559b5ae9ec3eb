/*
 * Wraps three System.IO.Path calls so that, when the framework call throws, a hand-written
 * fallback in the catch block produces a result instead of the exception reaching the caller.
 */
using System;
using System.IO;

namespace ReibootForAndroid.Helper
{
    public static class CommonHelper
    {
        public static string TSGetDirectoryName(string path)
        {
            string result = null;
            try
            {
                result = Path.GetDirectoryName(path);
            }
            catch (Exception)
            {
                // Records the index of the last '\\' or '/'; with no separator it stays 0 and the
                // result stays null.
                int lastSeparator = 0;
                for (int i = 0; i < path.Length; i++)
                {
                    if (path[i] == '\\' || path[i] == '/')
                    {
                        lastSeparator = i;
                    }
                }
                // A separator at index 2, as in "C:\foo", keeps the first three characters
                // ("C:\"), while a path of only three characters gives null.
                if (2 == lastSeparator)
                {
                    if (path.Length > 3)
                    {
                        result = path.Substring(0, 3);
                    }
                    else
                    {
                        result = null;
                    }
                }
                else if (lastSeparator > 0)
                {
                    result = path.Substring(0, lastSeparator);
                }
            }
            return result;
        }

        public static string TSGetExtension(string path)
        {
            string result = string.Empty;
            try
            {
                result = Path.GetExtension(path);
            }
            catch (Exception)
            {
                int dotIndex = path.LastIndexOf(".");
                // Requiring dotIndex > 0 makes a leading dot or no dot return the empty string.
                if (dotIndex > 0)
                {
                    result = path.Substring(dotIndex);
                }
            }
            return result;
        }

        public static string TSGetFileName(string path)
        {
            string result = string.Empty;
            try
            {
                result = Path.GetFileName(path);
            }
            catch (Exception)
            {
                // The fallback returns the whole path, not its last segment, with each invalid
                // file-name or path character replaced by '_'.
                string invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
                for (int i = 0; i < invalidChars.Length; i++)
                {
                    char invalidChar = invalidChars[i];
                    path = path.Replace(invalidChar.ToString(), "_");
                }
                result = path;
            }
            return result;
        }
    }
}
