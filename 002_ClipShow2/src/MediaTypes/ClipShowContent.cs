using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;



namespace ClipShow2.MediaTypes
{
	/// <summary>
	/// One library of clips from a single source, serialized to XML by StorageEngine.
	/// </summary>
	[Serializable()]
    public class ClipShowContent
	{
		//collection of video item objects
		private ContentSource _contentSourceName = ContentSource.Local;
		private TimeSpan _contentDuration = new TimeSpan();
		/// <summary>
		/// Each element is read back as ClipShowMetadata, so only that type may be stored in
		/// MediaItems.
		/// </summary>
		[XmlElement(Type = typeof(ClipShowMetadata))]
		public ArrayList MediaItems = new ArrayList();
		

		[XmlAttribute]
		public ContentSource ContentSourceType
		{
			get { return _contentSourceName; }
			set { _contentSourceName = value; }
		}

		[XmlIgnore]
		public TimeSpan ContentDuration
		{
			get { return _contentDuration; }
			set { _contentDuration = value; }
		}

		/// <summary>
		/// ContentDuration as it is stored: the serializer writes a TimeSpan as an empty element,
		/// so it is kept as an XML duration; an empty element reads as zero.
		/// </summary>
		[XmlElement("ContentDuration")]
		public string ContentDurationText
		{
			get { return XmlConvert.ToString(_contentDuration); }
			set { _contentDuration = string.IsNullOrEmpty(value) ? TimeSpan.Zero : XmlConvert.ToTimeSpan(value); }
		}

		/// <summary>
		/// Deep copy by a binary round trip; every object in the graph must be marked Serializable
		/// or Serialize throws.
		/// </summary>
		public static object CloneObject(object obj)
		{
			using (MemoryStream memStream = new System.IO.MemoryStream())
			{
				BinaryFormatter binaryFormatter = new BinaryFormatter(null,
				new StreamingContext(StreamingContextStates.Clone));
				binaryFormatter.Serialize(memStream, obj);
				// The stream must be rewound before reading, or Deserialize starts at the end and
				// fails.
				memStream.Seek(0, SeekOrigin.Begin);
				return binaryFormatter.Deserialize(memStream);
			}
		}
	}
}
