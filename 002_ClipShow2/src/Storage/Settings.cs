/*
 * Holds user preferences that are stored as XML: the sort order, grouping, transparency, the two
 * network source toggles and a list of video file extensions. The server properties are not
 * stored. WHSName and WHSVideoPath read the local machine registry on every access, and
 * WHSAvailable requires both to be non-empty. HomegroupAvailable enumerates a shell folder and
 * stops at the first entry. Each lookup catches failures and returns an empty string or false.
 */
using System;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using Microsoft.WindowsAPICodePack.Shell;
using System.Collections;


namespace ClipShow2.Storage
{
    [Serializable()]
    public class Settings
    {
        private string[] _WHSExtensions;        
        /// <summary>
        /// These defaults apply when no settings file has been read: newest-first sorting,
        /// transparency and clip grouping on, and both network sources off.
        /// </summary>
        private SortOptions _mySortOptions = SortOptions.ByDateReverse;
        private bool _isTransparent = true;        
        private bool _useWHS = false;
        private bool _useHomegroup = false;
        private bool _groupAlikeClips = true;

        

        public Settings()
        {
            // Default video extensions; if Settings.xml has WHSExtensions, deserialization
            // replaces this list.
            this._WHSExtensions = new string[] 
            {".mp4",".m4a",".3gp",".3g2",".aac",".avi",".m2t",".m2ts",".mts",".wmv",
                ".mov"};
           
        }

      

        /// <summary>
        /// Prefers the Videos value under the server's Media Center key. Without that key, it
        /// builds a share path from the server name; for example, server NAS gives \\NAS\Videos,
        /// and an empty name gives an empty string.
        /// </summary>
        private string GetWHSVideoPath()
        {
            try
            {
                RegistryKey checkKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows Home Server\Media Center");
                
                string targetDir = "";
                if (checkKey != null)
                {
                    targetDir = (string)checkKey.GetValue("Videos");
                    checkKey.Close();
                }
                else
                {
                    string srvName = GetWHSName();
                    if (srvName.Length > 0)
                    {
                        targetDir = string.Format(@"\\{0}\Videos", srvName);
                    }
                    else
                    {
                        targetDir = "";
                    }
                }
                return targetDir;
            }
            catch 
            {

                return "";
            }
            
        }

        /// <summary>
        /// Reads the server Name value, giving an empty string when the key is absent or the read
        /// throws.
        /// </summary>
        private string GetWHSName()
        {
            try
            {
                RegistryKey checkKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows Home Server\Transport\Server");
                string srvName = "";
                if (checkKey != null)
                {
                    srvName = (string)checkKey.GetValue("Name");
                    checkKey.Close();
                }
                
                return srvName;
            }
            catch
            {

                return "";
            }
            
        }

        public bool WHSAvailable
        {
            get 
            {
                try
                {
                    // Both the name and the video path must be non-empty. If the registry returns
                    // null for either, Length throws and the catch below turns this into false.
                    return this.GetWHSName().Length > 0 && this.GetWHSVideoPath().Length > 0;
                }
                catch 
                {
                    
                    return false;
                }
                
            }
        }

        public bool HomegroupAvailable
        {
            get 
            {
                try
                {
                    bool result = false;
                    // A failed parse or cast goes to the catch and reports false.
                    NonFileSystemKnownFolder homeGroup = (NonFileSystemKnownFolder)ShellObject.FromParsingName(@"::{B4FB3F98-C1EA-428D-A78A-D1F5659CBA93}");
                    // Enumeration itself is the test: the first child found sets the result to
                    // true, and the loop stops there.
                    foreach (ShellObject shObj in homeGroup)
                    {
                        result = true;
                        break;
                    }
                    return result;
                }
                catch
                {

                    return false;
                }
            }

        }


        /// <summary>
        /// Recomputed from the registry on each read; with no setter, XmlSerializer leaves it out
        /// of the settings XML.
        /// </summary>
        public string WHSName
        {
            get { return this.GetWHSName(); }
        }

        public string WHSVideoPath
        {
            get { return this.GetWHSVideoPath(); }
        }

        /// <summary>
        /// Each extension is written as its own WHSExtensions string element.
        /// </summary>
        [System.Xml.Serialization.XmlElement(Type = typeof(string))]
        public string[] WHSExtensions
        {
            get { return _WHSExtensions; }
            set { _WHSExtensions = value; }
        }

        [System.Xml.Serialization.XmlAttribute()]
        public bool IncludeHomegroup
        {
            get { return _useHomegroup; }
            set { _useHomegroup = value; }
        }

        [System.Xml.Serialization.XmlAttribute()]
        public bool GroupAlikeClips
        {
            get { return _groupAlikeClips; }
            set { _groupAlikeClips = value; }
        }

        [System.Xml.Serialization.XmlAttribute()]
        public SortOptions MediaSortOption
        {
            get { return _mySortOptions; }
            set { _mySortOptions = value; }
        }


        /*
         * Skin properties
         */

        [System.Xml.Serialization.XmlAttribute()]
        public bool Transparent
        {
            get { return _isTransparent; }
            set { _isTransparent = value; }
        }


        [System.Xml.Serialization.XmlAttribute()]
        public bool IncludeWindowsHomeServer
        {
            get { return _useWHS; }
            set { _useWHS = value; }
        }
    }

}
