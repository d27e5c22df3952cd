// Replacement for the ibNetwork library: the file-name helper galtaNo calls.
using System.IO;
using System.Linq;

namespace ibNetwork
{
    public static class Helpers
    {
        private static readonly char[] IlegalChars = Path.GetInvalidFileNameChars().Union("<>:\"/\\|?*").ToArray();

        /// <summary>Drops the characters that a file name can't hold, on any system.</summary>
        public static string RemoveIlegalChars(string name) => new string(name.Where(c => !IlegalChars.Contains(c) && c >= 32).ToArray());
    }
}
