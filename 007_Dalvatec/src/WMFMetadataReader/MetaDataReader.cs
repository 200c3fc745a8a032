using System;

namespace WMFMetadataReader
{
    public class MetaDataReader
    {
        public MetaDataReader()
        {
        }


        /// <summary>
        /// Gets a field from wmv files by name
        /// </summary>
        /// <param name="fileName">Full path to the wmv file to check</param>
        /// <param name="attrName">Metadata attribute name (Author, Duration, etc)</param>
        /// <returns>Byte array</returns>
        public Byte[] GetFieldByteArrayByName(string fileName, string attrName)
        {
            try
            {
                WMFSDKWrapper.IWMMetadataEditor myEditor;
                WMFSDKWrapper.IWMHeaderInfo3 myInfo;
                ushort wStreamNum = 0;
                WMFSDKWrapper.WMT_ATTR_DATATYPE pType;
                Byte[] pvValue = null;
                ushort pdwSize = 0;


                //Use this one to m,odify the headver by deleting attributes, name/value pairs, writing back.
                //ref http://msdn.microsoft.com/library/default.asp?url=/library/en-us/wmform/htm/iwmheaderinfo3.asp
                WMFSDKWrapper.WMFSDKFunctions.WMCreateEditor(out myEditor);

                myEditor.Open(fileName);

                //Below you can use any of the attributes in the Section: Attribute Names on that site. Currently non-standard
                //attributes in Other Attribute Names section not described (Directory, Path, 
                /*     * "Author", "Copyright", "Description", "Rating", "Title" A string containing the same information returned by either IWMHeaderInfo::GetAttributeByName(L"Author/Copyright/Description/Rating/Title).   
                     *"AspectRatioX", "AspectRatioY" DWORD A binary value containing the aspect ratio X and Y metadata of the content.   
                     *"Bitrate" DWORD A binary value containing the peak bitrate of the content.   
                     *"Duration" QWORD A binary value containing the 100-nanosecond units duration of the content.   
                     *"Height","Width" DWORD A binary value containing the height or width of the content.   
                     *"Is_Protected","Is_Trusted","Is_VBR", "NumberOfFrames","SAR_X", "SAR_Y","Seekable", "Stridable", "Signature_Name" String  
                     *"WMFSDK_VERSION", "WMSDK_NSECS", "WMSDK_VERSION"VT_UI4Constants reflecting details about the source SDK
                 */

                // The editor is closed even when the attribute cannot be read.
                try
                {
                    myInfo = (WMFSDKWrapper.IWMHeaderInfo3)myEditor;
                    // The first call passes a null buffer to get only the required size in pdwSize.
                    // The second call fills a buffer of that size.
                    myInfo.GetAttributeByName(ref wStreamNum,
                        attrName, out pType, pvValue, ref pdwSize);
                    pvValue = new Byte[pdwSize];
                    myInfo.GetAttributeByName(ref wStreamNum,
                        attrName, out pType, pvValue, ref pdwSize);
                }
                finally
                {
                    myEditor.Close();
                }

                // The array has the SDK-reported size. For "Duration" that is the 8 bytes read as
                // a UInt64.
                return pvValue;
            }
            catch(System.Exception localException)
            {
                throw localException;
            }
        }


        /// <summary>
        /// Gets an attribute by name
        /// </summary>
        /// <param name="fileName">Full path to the wmv file to check</param>
        /// <param name="attrName">Metadata attribute name (Author, Duration, etc)</param>
        /// <returns>String of result</returns>
        public string GetFieldByName(string fileName, string attrName)
        {
            try
            {
                WMFSDKWrapper.IWMMetadataEditor myEditor;
                WMFSDKWrapper.IWMHeaderInfo3 myInfo;
                ushort wStreamNum = 0;
                WMFSDKWrapper.WMT_ATTR_DATATYPE pType;
                Byte[] pvValue = null;
                ushort pdwSize = 0;
 
                //Use this one to m,odify the headver by deleting attributes, name/value pairs, writing back.
                //ref http://msdn.microsoft.com/library/default.asp?url=/library/en-us/wmform/htm/iwmheaderinfo3.asp
                WMFSDKWrapper.WMFSDKFunctions.WMCreateEditor(out myEditor);

                myEditor.Open(fileName);

                //Below you can use any of the attributes in the Section: Attribute Names on that site. Currently non-standard
                //attributes in Other Attribute Names section not described (Directory, Path, 
                /*     * "Author", "Copyright", "Description", "Rating", "Title" A string containing the same information returned by either IWMHeaderInfo::GetAttributeByName(L"Author/Copyright/Description/Rating/Title).   
                     *"AspectRatioX", "AspectRatioY" DWORD A binary value containing the aspect ratio X and Y metadata of the content.   
                     *"Bitrate" DWORD A binary value containing the peak bitrate of the content.   
                     *"Duration" QWORD A binary value containing the 100-nanosecond units duration of the content.   
                     *"Height","Width" DWORD A binary value containing the height or width of the content.   
                     *"Is_Protected","Is_Trusted","Is_VBR", "NumberOfFrames","SAR_X", "SAR_Y","Seekable", "Stridable", "Signature_Name" String  
                     *"WMFSDK_VERSION", "WMSDK_NSECS", "WMSDK_VERSION"VT_UI4Constants reflecting details about the source SDK
                 */

                // The editor is closed even when the attribute cannot be read.
                try
                {
                    myInfo = (WMFSDKWrapper.IWMHeaderInfo3)myEditor;
                    myInfo.GetAttributeByName(ref wStreamNum,
                        attrName, out pType, pvValue, ref pdwSize);
                    pvValue = new Byte[pdwSize];
                    myInfo.GetAttributeByName(ref wStreamNum,
                        attrName, out pType, pvValue, ref pdwSize);
                }
                finally
                {
                    myEditor.Close();
                }

                // The bytes are decoded as UTF-16 characters, two bytes each.
                return ConvertAttrToString(pvValue, pdwSize);
            }
            catch (System.Exception localException)
            {
                return "ERROR: " + localException.Message;
            }

        }

        
        /// <summary>
        /// Converts the returned metadata value (char[]) to a string
        /// BOM determines little or big endian order in the char
        /// Attached with help from Microsoft support at www.microsoft.com/support
        /// </summary>
        /// <param name="pbValue"></param>
        /// <param name="dwValueLen"></param>
        /// <returns></returns>
        private String ConvertAttrToString(Byte[] pbValue, ushort dwValueLen)
        {
            string value = "";
	
            // A zero length means the attribute is empty. pbValue is then not indexed.
            if(dwValueLen == 0)	
            {
                value = String.Empty;
            }		
            else if (255 == Convert.ToInt16(pbValue[0]) && 
                254 == Convert.ToInt16(pbValue[1])) //if "FFFE"
            {	//little-endian
                value = "";
                if (4 <= dwValueLen)
                {
                    // The loop starts after the BOM and stops 2 bytes before the end, dropping the
                    // final UTF-16 null terminator.
                    for (int i = 2; i < pbValue.Length - 2; i+=2 )
                    {
                        value += Convert.ToString(BitConverter.ToChar(pbValue,i));
                    }
                }
            }
            else if (254 == Convert.ToInt16(pbValue[0]) && 
                255 == Convert.ToInt16(pbValue[1]))		//if "FEFF"
            {	//big-endian
                value = "";
                if (4 <= dwValueLen)
                {
                    // Each character's high byte comes first.
                    for (int i = 2; i < pbValue.Length - 2; i += 2)
                    {
                        value += Convert.ToString((char)((pbValue[i] << 8) | pbValue[i + 1]));
                    }
                }
            }
            else
            {
                value = "";
                // Without a BOM the bytes are still read as UTF-16 code units, minus the trailing
                // terminator.
                if (2 <= dwValueLen)
                {
                    for (int i = 0; i < pbValue.Length - 2; i += 2)
                    {
                        value += Convert.ToString(BitConverter.ToChar(pbValue, i));
                    }
                }
            }

            return value;
        }
    }
}
