using System;
using System.IO;
using System.Text;

namespace ClipShow.Tests
{
    /// <summary>Writes a .lnk file (Shell Link binary format) whose link info names a local folder.</summary>
    public static class ShellLinkFile
    {
        public static string Write(string lnk, string target)
        {
            byte[] basePath = Encoding.Default.GetBytes(target + "\0");
            MemoryStream link = new MemoryStream();
            BinaryWriter w = new BinaryWriter(link);
            w.Write(0x4C);
            w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
            w.Write(0x3); // has an ID list and link info
            w.Write(new byte[0x4C - 0x18]);
            w.Write((ushort)2); w.Write((ushort)0); // an ID list of its terminator alone
            w.Write(0x1C + 0x11 + basePath.Length + 1);
            w.Write(0x1C); w.Write(1); // header size; volume ID and local base path
            w.Write(0x1C); w.Write(0x2D); w.Write(0); w.Write(0x2D + basePath.Length);
            w.Write(0x11); w.Write(3); w.Write(0); w.Write(0x10); w.Write((byte)0); // fixed disk, no label
            w.Write(basePath); w.Write((byte)0); // empty common path suffix
            w.Write(0); // no extra data
            Directory.CreateDirectory(Path.GetDirectoryName(lnk));
            File.WriteAllBytes(lnk, link.ToArray());
            return lnk;
        }
    }
}
