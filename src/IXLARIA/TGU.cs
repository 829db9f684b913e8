using System.IO;
using System.Windows.Forms;

namespace IXLARIA
{
    /// <summary>
    /// File helpers for the files that ship next to the executable, such as serveraddr.bin.
    /// </summary>
    public static class TGU
    {
        /// <summary>
        /// The path of the file of that name next to the executable.
        /// </summary>
        public static string AppDir(string name)
        {
            return Path.Combine(Application.StartupPath, name);
        }

        public static string ReadFile(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
