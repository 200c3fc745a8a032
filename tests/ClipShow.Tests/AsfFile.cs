/*
 * Builds a small binary media header file from three length-prefixed objects, each made of a GUID,
 * a 64-bit total size and a body, and writes them after a top-level GUID, size and object count.
 * Write fills each body with its own BinaryWriter, and Wrap adds the prefix. Text turns strings
 * into null-terminated UTF-16, so every length counts bytes. The total size is summed before the
 * file is opened because it is written ahead of the objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ClipShow.Tests
{
    /// <summary>Writes a small ASF file: a header with file properties, content description and string attributes.</summary>
    public static class AsfFile
    {
        public static string Write(string path, string title, string author, string description, ulong durationTicks, params string[] namesAndValues)
        {
            List<byte[]> objects = new List<byte[]>();

            MemoryStream props = new MemoryStream();
            BinaryWriter p = new BinaryWriter(props);
            p.Write(Guid.NewGuid().ToByteArray());
            p.Write(0UL); p.Write(0UL); p.Write(0UL);
            p.Write(durationTicks + 30000000UL); // play duration includes the 3 s preroll
            p.Write(durationTicks);
            p.Write(3000UL);
            p.Write(2u); p.Write(0u); p.Write(0u); p.Write(0u);
            objects.Add(Wrap("8CABDCA1-A947-11CF-8EE4-00C00C205365", props.ToArray()));

            MemoryStream content = new MemoryStream();
            BinaryWriter c = new BinaryWriter(content);
            // All five length fields come first and then the five bodies. The third and fifth
            // entries are always zero-length, and a null argument also gives length zero.
            byte[][] texts = { Text(title), Text(author), new byte[0], Text(description), new byte[0] };
            foreach (byte[] t in texts) c.Write((ushort)t.Length);
            foreach (byte[] t in texts) c.Write(t);
            objects.Add(Wrap("75B22633-668E-11CF-A6D9-00AA0062CE6C", content.ToArray()));

            MemoryStream extended = new MemoryStream();
            BinaryWriter e = new BinaryWriter(extended);
            // The count is the number of pairs, rounded down. An odd trailing name has no value,
            // and the i + 1 < Length condition skips it, so the count still matches the entries
            // written.
            e.Write((ushort)(namesAndValues.Length / 2));
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                byte[] name = Text(namesAndValues[i]);
                byte[] value = Text(namesAndValues[i + 1]);
                e.Write((ushort)name.Length); e.Write(name);
                e.Write((ushort)0); e.Write((ushort)value.Length); e.Write(value);
            }
            objects.Add(Wrap("D2D0A440-E307-11D2-97F0-00A0C95EA850", extended.ToArray()));

            // The top-level header is 30 bytes: a 16-byte GUID, an 8-byte size, a 4-byte count and
            // two single bytes. The 64 bytes written last are not counted.
            long size = 30;
            foreach (byte[] o in objects) size += o.Length;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write(new Guid("75B22630-668E-11CF-A6D9-00AA0062CE6C").ToByteArray());
                w.Write((ulong)size);
                w.Write((uint)objects.Count);
                w.Write((byte)1); w.Write((byte)2);
                foreach (byte[] o in objects) w.Write(o);
                w.Write(new byte[64]); // a stand-in for the data object
            }
            return path;
        }

        private static byte[] Text(string s)
        {
            // A null is appended before encoding, so "ab" becomes 6 bytes. A null string gives an
            // empty array with no terminator.
            return s == null ? new byte[0] : Encoding.Unicode.GetBytes(s + "\0");
        }

        private static byte[] Wrap(string guid, byte[] body)
        {
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            w.Write(new Guid(guid).ToByteArray());
            // The size covers the 24-byte prefix as well as the body, so a 10-byte body is
            // recorded as 34.
            w.Write((ulong)(24 + body.Length));
            w.Write(body);
            return m.ToArray();
        }
    }
}
