/*
 * Offers two helpers: shortening a file path for display and testing the reported Windows version.
 * GetShortPathString keeps the drive root and the tail of the path, cut at a backslash where
 * possible. IsWindows7 returns true only for an NT platform reporting version 6.1.
 */
using System;
using System.IO;

namespace WinGAEB.Tools
{
    public static class WinGAEBTools
    {
        public static string GetShortPathString(string path, int maxChars)
        {
            // Values of 6 or more are accepted; a null path is rejected after this check.
            if (maxChars < 6) throw new ArgumentException("maxChars too low");
            if (path == null) throw new ArgumentException("path shall not be null");

            var retStr = "";

            if (path.Length <= maxChars)
                retStr = path;
            else
            {
                // Example with maxChars 10: "C:\a\bbb\cccc\file.txt" has 22 characters, so the
                // last 10 are "c\file.txt"; the text after the first backslash gives
                // "C:\...\file.txt". The result can exceed maxChars by the root and the "...\"
                // marker.
                var dir = new DirectoryInfo(path);
                retStr += dir.Root.Name + "...\\";

                var s = path.Substring(path.Length - maxChars);
                var i = s.IndexOf(@"\") + 1;
                // With no backslash in the tail, the tail is kept whole, even if it starts
                // mid-name.
                if (i == 0)
                    retStr += s;
                else
                    retStr += s.Substring(i);
            }

            return retStr;
        }

        /// <summary>
        /// Any platform other than Win32NT, and every NT version except major 6 with minor 1,
        /// returns false.
        /// </summary>
        public static bool IsWindows7()
        {
            var os = Environment.OSVersion;
            var v = os.Version;

            switch (os.Platform)
            {
                case PlatformID.Win32Windows:
                    {
                        // Windows 95, 98, ME 
                        return false;
                    }
                case PlatformID.Win32NT:
                    {
                        switch (v.Major)
                        {
                            case 3:
                            case 4:
                            case 5:
                                {
                                    // Greater than 3.5, 4.0, 5.0
                                    // not supportet
                                    return false;
                                }
                            case 6:
                                {
                                    if (v.Minor == 0)
                                        // Windows Vista
                                        return false;
                                    if (v.Minor == 1)
                                        // Windows 7
                                        return true;
                                    if (v.Minor == 2)
                                        // Windows 8
                                        return false;

                                    return false;

                                }
                            case 10:
                                {
                                    // Windows 10
                                    return false;
                                }
                            default:
                                return false;
                        }
                    }
                default:
                    return false;
            }
        }
    }

}
