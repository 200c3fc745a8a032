/*
 * A serializable queue of ThumbnailPayloadItem entries that Storage saves to and loads from
 * Thumbs.xml.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace Dalvatec.ClipShow
{
    [Serializable]
    public class ThumbnailWork
    {
        [XmlElement(Type=typeof(ThumbnailPayloadItem))]
        public ArrayList ThumbNailPayload=new ArrayList();

	public ThumbnailWork()
	{
	}
    }
}
