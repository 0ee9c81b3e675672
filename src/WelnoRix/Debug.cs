using System;
using System.IO;

namespace WelnoRix
{
    //----------> This Class Can:
    //
    // Write the trace of the program to debug.log in the save folder
    //
    //----------------------------------------------------------

    static class Debug
    {
        public static bool Enabled = false;

        private static General general = new General();
        private static object fileLock = new object();

        // Called at the start and at the end of a method
        public static void Update(string cls, string method)
        {
            Write(cls, method, "", false);
        }

        public static void Update(string cls, string method, string detail)
        {
            Write(cls, method, detail, false);
        }

        // The flag marks a line that stands alone, with no partner at the method's end
        public static void Update(string cls, string method, bool single)
        {
            Write(cls, method, "", single);
        }

        public static void Update(string cls, string method, string detail, bool single)
        {
            Write(cls, method, detail, single);
        }

        private static void Write(string cls, string method, string detail, bool single)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + (single ? " * " : "   ") + cls + "." + method;
            if (!string.IsNullOrEmpty(detail))
            {
                line += " " + detail;
            }

            // The update check writes from its own thread
            lock (fileLock)
            {
                File.AppendAllText(Path.Combine(general.SavePath, "debug.log"), line + Environment.NewLine);
            }
        }
    }
}
