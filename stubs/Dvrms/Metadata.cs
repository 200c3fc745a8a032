// Small working replacement of the DVR-MS metadata editor for the members that 007's Reader
// calls: AsfMetadataEditor(path, readOnly).GetAttributes(useExtended) gives the attributes of the
// recording's ASF header (Title, WM/SubTitleDescription, WM/OriginalReleaseTime, WM/MediaCredits,
// ...) as a Hashtable of MetadataItem by name, so a missing name gives null. The editor only reads;
// its one caller asks for the extended attributes, and all that the header holds is given.
using System.Collections;
using System.Collections.Generic;
using AsfFormat;

namespace Meldedex.MediaCenter.Dvrms.Metadata
{
    public sealed class MetadataItem
    {
        private readonly object _value;

        public MetadataItem(object value)
        {
            _value = value;
        }

        /// <summary>A string for string attributes, else the number, flag or bytes.</summary>
        public object Value
        {
            get { return _value; }
        }
    }

    public sealed class AsfMetadataEditor
    {
        private readonly Dictionary<string, AsfAttribute> _attributes;

        /// <summary>Reads the header now; throws when the file is missing or is not ASF.</summary>
        public AsfMetadataEditor(string path, bool readOnly)
        {
            _attributes = AsfHeader.Read(path);
        }

        public IDictionary GetAttributes(bool useExtended)
        {
            Hashtable result = new Hashtable();
            foreach (KeyValuePair<string, AsfAttribute> attribute in _attributes)
            {
                result[attribute.Key] = new MetadataItem(attribute.Value.Value);
            }
            return result;
        }
    }
}
