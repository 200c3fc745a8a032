// Shared by the stand-ins that read ASF files (.wmv, .wma, .dvr-ms): a small reader of the ASF
// header object, compiled into each stub that needs it. It reads the Content Description object
// (Title, Author, Copyright, Description, Rating), the Extended Content Description object
// (attributes by name, such as WM/SubTitleDescription) and the File Properties object (Duration).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AsfFormat
{
    /// <summary>ASF attribute value types, as the Extended Content Description object numbers them.</summary>
    internal enum AsfValueType : ushort
    {
        String = 0,
        Bytes = 1,
        Bool = 2,
        DWord = 3,
        QWord = 4,
        Word = 5,
    }

    /// <summary>One attribute: its type and its stored bytes (strings are UTF-16LE with a null terminator).</summary>
    internal sealed class AsfAttribute
    {
        public AsfAttribute(AsfValueType type, byte[] data)
        {
            Type = type;
            Data = data;
        }

        public AsfValueType Type { get; private set; }
        public byte[] Data { get; private set; }

        public object Value
        {
            get
            {
                switch (Type)
                {
                    case AsfValueType.String: return Encoding.Unicode.GetString(Data).TrimEnd('\0');
                    case AsfValueType.Bool: return Data.Length > 0 && BitConverter.ToUInt32(Pad(4), 0) != 0;
                    case AsfValueType.DWord: return BitConverter.ToUInt32(Pad(4), 0);
                    case AsfValueType.QWord: return BitConverter.ToUInt64(Pad(8), 0);
                    case AsfValueType.Word: return BitConverter.ToUInt16(Pad(2), 0);
                    default: return Data;
                }
            }
        }

        private byte[] Pad(int size)
        {
            byte[] result = new byte[Math.Max(size, Data.Length)];
            Array.Copy(Data, result, Data.Length);
            return result;
        }
    }

    internal static class AsfHeader
    {
        private static readonly Guid HeaderObject = new Guid("75B22630-668E-11CF-A6D9-00AA0062CE6C");
        private static readonly Guid FileProperties = new Guid("8CABDCA1-A947-11CF-8EE4-00C00C205365");
        private static readonly Guid ContentDescription = new Guid("75B22633-668E-11CF-A6D9-00AA0062CE6C");
        private static readonly Guid ExtendedContentDescription = new Guid("D2D0A440-E307-11D2-97F0-00A0C95EA850");
        private static readonly string[] ContentFields = { "Title", "Author", "Copyright", "Description", "Rating" };

        /// <summary>
        /// The attributes of the file's header by name; Duration is the play time less the preroll,
        /// in 100 ns units. Throws InvalidDataException when the file is not ASF.
        /// </summary>
        public static Dictionary<string, AsfAttribute> Read(string path)
        {
            Dictionary<string, AsfAttribute> result = new Dictionary<string, AsfAttribute>();
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (BinaryReader r = new BinaryReader(fs))
            {
                if (fs.Length < 30 || new Guid(r.ReadBytes(16)) != HeaderObject)
                {
                    throw new InvalidDataException(string.Format("{0} is not an ASF file", path));
                }
                long headerEnd = Math.Min((long)r.ReadUInt64(), fs.Length);
                uint count = r.ReadUInt32();
                r.ReadBytes(2);
                for (uint i = 0; i < count && fs.Position + 24 <= headerEnd; i++)
                {
                    long start = fs.Position;
                    Guid id = new Guid(r.ReadBytes(16));
                    long size = (long)r.ReadUInt64();
                    if (size < 24 || start + size > headerEnd)
                    {
                        throw new InvalidDataException(string.Format("{0} has a broken ASF header", path));
                    }
                    if (id == FileProperties)
                    {
                        r.ReadBytes(16 + 8 + 8 + 8);
                        ulong playDuration = r.ReadUInt64();
                        r.ReadUInt64();
                        ulong prerollTicks = r.ReadUInt64() * 10000;
                        ulong duration = playDuration > prerollTicks ? playDuration - prerollTicks : 0;
                        result["Duration"] = new AsfAttribute(AsfValueType.QWord, BitConverter.GetBytes(duration));
                    }
                    else if (id == ContentDescription)
                    {
                        ushort[] lengths = new ushort[ContentFields.Length];
                        for (int f = 0; f < lengths.Length; f++)
                        {
                            lengths[f] = r.ReadUInt16();
                        }
                        for (int f = 0; f < lengths.Length; f++)
                        {
                            byte[] text = r.ReadBytes(lengths[f]);
                            if (text.Length > 0)
                            {
                                result[ContentFields[f]] = new AsfAttribute(AsfValueType.String, text);
                            }
                        }
                    }
                    else if (id == ExtendedContentDescription)
                    {
                        ushort descriptors = r.ReadUInt16();
                        for (int d = 0; d < descriptors; d++)
                        {
                            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadUInt16())).TrimEnd('\0');
                            AsfValueType type = (AsfValueType)r.ReadUInt16();
                            result[name] = new AsfAttribute(type, r.ReadBytes(r.ReadUInt16()));
                        }
                    }
                    fs.Position = start + size;
                }
            }
            return result;
        }
    }
}
