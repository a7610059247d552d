/*
 * Contract for writing and reading files through a settable byte key.
 */
using System.IO;

namespace LibData.Tools.Crypt
{
    public interface ICrypt
    {
        public bool WriteFile(byte[] b, string filename);

        public Stream ReadFile(string filename);

        public byte[] ReadFileBytes(string filename);

        public byte[] Key { get; set; }
    }
}
