/*
 * A serializable description of one thumbnail to produce: the source media, the target image path,
 * a start frame and a title.
 */
using System;
using System.Xml.Serialization;

namespace Dalvatec.ClipShow
{
    [Serializable]
    public class ThumbnailPayloadItem
    {
        [XmlElement] public String ThumbnailTargetFilePath;
        [XmlElement] public String SourceMediaFilePath;
        /// <summary>
        /// These defaults hold when an element is absent from the XML.
        /// </summary>
        [XmlElement] public int StartFrame=0;
        [XmlElement] public String Title="";
    }
}
