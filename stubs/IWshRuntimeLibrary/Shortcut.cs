// Small working replacement of the Windows Script Host object model (IWshRuntimeLibrary) for the
// members 007's Reader calls: WshShellClass.CreateShortcut(path) as IWshShortcut, whose TargetPath
// is read from the .lnk file itself (Shell Link binary format): the LinkInfo's local base path
// followed by its common path suffix. A link with no local path (a network share, a shell item)
// and a path with no file (a new shortcut) give an empty TargetPath.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface IWshShortcut
    {
        string TargetPath { get; }
    }

    public class WshShellClass : WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(File.Exists(PathLink) ? ShellLink.ReadTarget(PathLink) : "");
        }
    }

    internal sealed class WshShortcut : IWshShortcut
    {
        private readonly string _targetPath;

        public WshShortcut(string targetPath)
        {
            _targetPath = targetPath;
        }

        public string TargetPath
        {
            get { return _targetPath; }
        }
    }

    internal static class ShellLink
    {
        private const uint HasLinkTargetIDList = 0x1;
        private const uint HasLinkInfo = 0x2;
        private const uint VolumeIDAndLocalBasePath = 0x1;
        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");

        public static string ReadTarget(string path)
        {
            byte[] link = File.ReadAllBytes(path);
            if (link.Length < 0x4C || BitConverter.ToUInt32(link, 0) != 0x4C || new Guid(Sub(link, 4, 16)) != LinkClsid)
            {
                throw new InvalidDataException(string.Format("{0} is not a shell link", path));
            }
            uint flags = BitConverter.ToUInt32(link, 0x14);
            int pos = 0x4C;
            if ((flags & HasLinkTargetIDList) != 0)
            {
                pos += 2 + BitConverter.ToUInt16(link, pos);
            }
            if ((flags & HasLinkInfo) != 0)
            {
                if ((BitConverter.ToUInt32(link, pos + 8) & VolumeIDAndLocalBasePath) != 0)
                {
                    if (BitConverter.ToUInt32(link, pos + 4) >= 0x24)
                    {
                        return Text(link, pos + (int)BitConverter.ToUInt32(link, pos + 28), true) +
                            Text(link, pos + (int)BitConverter.ToUInt32(link, pos + 32), true);
                    }
                    return Text(link, pos + (int)BitConverter.ToUInt32(link, pos + 16), false) +
                        Text(link, pos + (int)BitConverter.ToUInt32(link, pos + 24), false);
                }
            }
            return "";
        }

        /// <summary>A null-terminated string at offset: UTF-16LE when wide, else the system code page.</summary>
        private static string Text(byte[] data, int offset, bool wide)
        {
            int end = offset;
            while (end + (wide ? 1 : 0) < data.Length && (data[end] != 0 || (wide && data[end + 1] != 0)))
            {
                end += wide ? 2 : 1;
            }
            return wide ? Encoding.Unicode.GetString(data, offset, end - offset) : Encoding.Default.GetString(data, offset, end - offset);
        }

        private static byte[] Sub(byte[] data, int offset, int count)
        {
            byte[] result = new byte[count];
            Array.Copy(data, offset, result, 0, count);
            return result;
        }
    }
}
