// Plain stand-in for the Windows API Code Pack shell types that ClipShow2 and ClipShowShell call.
// The shell's video frame renderer is not rebuilt: a file's thumbnail is a blank bitmap.
// The Homegroup is other machines: its known folder is there, with no members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public abstract class ShellObject : IDisposable
    {
        private readonly ShellProperties _properties = new ShellProperties();

        public ShellProperties Properties
        {
            get { return _properties; }
        }

        /// <summary>Every parsing name the code asks for is a known folder outside this machine.</summary>
        public static ShellObject FromParsingName(string parsingName)
        {
            return new NonFileSystemKnownFolder();
        }

        /// <summary>The shell's native object is not rebuilt here: there is nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    public class ShellContainer : ShellObject, IEnumerable<ShellObject>
    {
        private readonly List<ShellObject> _children = new List<ShellObject>();

        public IEnumerator<ShellObject> GetEnumerator()
        {
            return _children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class NonFileSystemKnownFolder : ShellContainer
    {
    }

    public class ShellFile : ShellObject
    {
        private ShellThumbnail _thumbnail = new ShellThumbnail();

        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("No such file", path);
            }
            return new ShellFile();
        }

        public ShellThumbnail Thumbnail
        {
            get { return _thumbnail; }
        }
    }

    public class ShellThumbnail
    {
        public Bitmap Bitmap
        {
            get { return new Bitmap(160, 90); }
        }
    }
}

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    public interface IShellProperty
    {
        object ValueAsObject { get; }
    }

    public class ShellProperties
    {
        public IShellProperty GetProperty(string canonicalName)
        {
            return new ShellProperty();
        }

        private class ShellProperty : IShellProperty
        {
            public object ValueAsObject
            {
                get { return null; }
            }
        }
    }
}
