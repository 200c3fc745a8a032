// Small working replacement of the Windows Media Format SDK wrapper for the members that 007's
// MetaDataReader calls: WMCreateEditor, IWMMetadataEditor.Open/Close and
// IWMHeaderInfo3.GetAttributeByName, which reads the attributes of the file's ASF header (.wmv,
// .dvr-ms): Title, Author, Description as UTF-16LE strings with their null terminator, Duration as
// an 8-byte QWORD in 100 ns units. As in the SDK, a null buffer asks for the size only, and a
// missing attribute or a file that is not ASF fails with a COMException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using AsfFormat;

namespace WMFSDKWrapper
{
    public enum WMT_ATTR_DATATYPE
    {
        WMT_TYPE_DWORD = 0,
        WMT_TYPE_STRING = 1,
        WMT_TYPE_BINARY = 2,
        WMT_TYPE_BOOL = 3,
        WMT_TYPE_QWORD = 4,
        WMT_TYPE_WORD = 5,
    }

    public interface IWMMetadataEditor
    {
        void Open(string pwszFilename);
        void Close();
    }

    public interface IWMHeaderInfo3
    {
        void GetAttributeByName(ref ushort pwStreamNum, string pszName, out WMT_ATTR_DATATYPE pType, byte[] pValue, ref ushort pcbLength);
    }

    public static class WMFSDKFunctions
    {
        public static void WMCreateEditor(out IWMMetadataEditor ppEditor)
        {
            ppEditor = new MetadataEditor();
        }
    }

    internal sealed class MetadataEditor : IWMMetadataEditor, IWMHeaderInfo3
    {
        private const int NotFound = unchecked((int)0xC00D07F0);      // ASF_E_NOTFOUND
        private const int InvalidFormat = unchecked((int)0xC00D0BBD); // NS_E_INVALID_INPUT_FORMAT
        private Dictionary<string, AsfAttribute> _attributes;

        public void Open(string pwszFilename)
        {
            try
            {
                _attributes = AsfHeader.Read(pwszFilename);
            }
            catch (InvalidDataException e)
            {
                throw new COMException(e.Message, InvalidFormat);
            }
        }

        public void Close()
        {
            _attributes = null;
        }

        /// <summary>The stream number is not used: every attribute read is file-wide.</summary>
        public void GetAttributeByName(ref ushort pwStreamNum, string pszName, out WMT_ATTR_DATATYPE pType, byte[] pValue, ref ushort pcbLength)
        {
            AsfAttribute attribute;
            if (!_attributes.TryGetValue(pszName, out attribute))
            {
                throw new COMException(string.Format("The header has no attribute {0}", pszName), NotFound);
            }
            pType = ToDataType(attribute.Type);
            if (pValue != null)
            {
                Array.Copy(attribute.Data, pValue, attribute.Data.Length);
            }
            pcbLength = (ushort)attribute.Data.Length;
        }

        private static WMT_ATTR_DATATYPE ToDataType(AsfValueType type)
        {
            switch (type)
            {
                case AsfValueType.String: return WMT_ATTR_DATATYPE.WMT_TYPE_STRING;
                case AsfValueType.Bool: return WMT_ATTR_DATATYPE.WMT_TYPE_BOOL;
                case AsfValueType.DWord: return WMT_ATTR_DATATYPE.WMT_TYPE_DWORD;
                case AsfValueType.QWord: return WMT_ATTR_DATATYPE.WMT_TYPE_QWORD;
                case AsfValueType.Word: return WMT_ATTR_DATATYPE.WMT_TYPE_WORD;
                default: return WMT_ATTR_DATATYPE.WMT_TYPE_BINARY;
            }
        }
    }
}
