using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Security.Principal;
using ClipShow2.MediaTypes;

namespace ClipShow2.Storage
{
	/// <summary>
	/// All paths are under CommonApplicationData\clipShowV2\&lt;DOMAIN_user&gt;, so each Windows
	/// account has separate files.
	/// </summary>
	public class StorageEngine
	{
		private const string THUMBNAIL_DIR = "Thumbnails";
		private const string MEDIALIB_DIR = "MediaSources";
		private const string APP_WORK_DIR = "clipShowV2";
		private const string TAGS_DIR = "TagSettings";

		public StorageEngine()
		{
		}

		/// <summary>
		/// Creates the folder tree with parents before children. CreateDirectory would create
		/// missing parents anyway, so the order only keeps it easy to follow.
		/// </summary>
		public static void Initialize()
		{
			//check for the user dirs
			if (!Directory.Exists(GetUserProfileDir()))
			{
				Directory.CreateDirectory(GetUserProfileDir());
			}

			//check for the application settings dir
			if (!Directory.Exists(GetApplicationSettingsDir()))
			{
				Directory.CreateDirectory(GetApplicationSettingsDir());
            }


            //check for the user library dir
            if (!Directory.Exists(GetLibraryDir()))
            {
                Directory.CreateDirectory(GetLibraryDir());
            }


            //create the thumbnail directory
			if (!Directory.Exists(GetThumbnailDir()))
			{
				Directory.CreateDirectory(GetThumbnailDir());
			}



			//create the tag file dir
			if (!Directory.Exists(GetTagSettingsDir()))
			{
				Directory.CreateDirectory(GetTagSettingsDir());
			}
		}

		private static string UserName()
		{
			string name = WindowsIdentity.GetCurrent().Name.ToString();
			return name.Replace(@"\", @"_");
		}

		
        /// <summary>
        /// Writes an ASX playlist to the public playlists folder and copies the first existing clip
        /// thumbnail next to it as &lt;name&gt;.jpg. Returns the path of the .asx file.
        /// </summary>
        public static string CreateASX(ArrayList source, string playListName)
		{

			//dump the contents of the selected collection to xml
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("<asx version=\"1.0\">");
			// Escaping keeps titles, URLs and authors containing & or < from breaking the XML. The
			// file name itself is not escaped.
			sb.AppendFormat("<title>{0}</title>", System.Security.SecurityElement.Escape(playListName));

			//grab the first item in the navigation set to use as thumbnail for playlist
			string playListThumbnail = "";
			foreach (ClipShowMetadata cm in source)
			{
				if (playListThumbnail.Equals(""))
				{
					bool imgExists = System.IO.File.Exists(cm.ThumbnailUrl);
					if (imgExists)
					{
						playListThumbnail = cm.ThumbnailUrl;
					}
					
				}
				sb.AppendFormat("<entry><title>{0}</title><ref href=\"{1}\"/><author>{2}</author></entry>", System.Security.SecurityElement.Escape(cm.Title), System.Security.SecurityElement.Escape(cm.Url), System.Security.SecurityElement.Escape(cm.Author));

			}
			sb.AppendFormat("</asx>");

			try
			{
				//write the playlist asx file
				string targetFileName = string.Format(@"{0}\{1}.asx", GetAsxTargetDir(), playListName);
				// This overwrites any playlist with the same name.
				TextWriter w = new StreamWriter(targetFileName);
				w.Write(sb.ToString());
				w.Close();


				//generate a thumbnail, but only if one from the mediaitem list
				//is ready to go
				string thumbFileName = string.Format(@"{0}\{1}.jpg", GetAsxTargetDir(), playListName);
				// If no clip had an existing thumbnail, playListThumbnail stays "", File.Exists
				// returns false for it, and no image is written.
				if (File.Exists(playListThumbnail))
				{
					File.Copy(playListThumbnail, thumbFileName, true);
				}

				return targetFileName;
			}
			catch (SystemException ex)
			{
				// Rethrowing this way resets the stack trace to this method.
				throw ex;
			}
		}


		public static void PersistSettings(Settings source)
		{
			//create a serializer
			XmlSerializer x = new XmlSerializer(typeof(Settings));

			//create a file stream to write to
			string targetFileName = string.Format(@"{0}\Settings.xml", GetUserProfileDir());
			TextWriter w = new StreamWriter(targetFileName);

			//serialize
			x.Serialize(w, source);
			w.Close();
		}

		/// <summary>
		/// Any read or parse failure falls back to defaults, so a corrupt Settings.xml is ignored
		/// rather than reported.
		/// </summary>
		public static Settings GetSettings()
		{
			try
			{
				//create a serializer
				string sourceFileName = string.Format(@"{0}\Settings.xml", GetUserProfileDir());
				if (File.Exists(sourceFileName))
				{
					XmlSerializer x = new XmlSerializer(typeof(Settings));

					//create a file stream to read from
					using (FileStream fs = new FileStream(sourceFileName, FileMode.Open))
					{
						//deserialize
						Settings result = (Settings)x.Deserialize(fs);

						return result;
					}
				}
				else
				{
					//returns a default set if the file does not exist
					return new Settings();
				}

			}
			catch
			{
				return new Settings();
			}
		}

        /// <summary>
        /// Unlike GetSettings this does not catch anything, so a missing or invalid library file
        /// throws to the caller.
        /// </summary>
        public static ClipShowContent GetMediaLibrary(string contentName)
		{
			//create a serializer
			string sourceFileName = string.Format(@"{0}\{1}.xml", GetLibraryDir(), contentName);
			XmlSerializer x = new XmlSerializer(typeof(ClipShowContent));

			//create a file stream to read from
			using (FileStream fs = new FileStream(sourceFileName, FileMode.Open))
			{
				//deserialize
				ClipShowContent result = (ClipShowContent)x.Deserialize(fs);

				return result;
			}
		}

		/// <summary>
		/// Returns defaultResult when the file is missing or cannot be parsed.
		/// </summary>
		public static string[] GetTagFile(string fileName, string[] defaultResult)
		{

			try
			{

				//get the name of the tag file from the destination dir
				string targetDir = GetTagSettingsDir();
				string targetFileName = string.Format(@"{0}\{1}", targetDir, fileName);

				//create a serializer
				XmlSerializer x = new XmlSerializer(typeof(string[]));

				//create a file stream to read it in
				using (FileStream fs = new FileStream(targetFileName, FileMode.Open))
				{
					//deserialize
					string[] result = (string[])x.Deserialize(fs);

					return result;
				}

			}
			catch
			{
				return defaultResult;
			}
		}

        public static string PersistMediaLibrary(ClipShowContent cm)
		{
			//dump the contents of the selected collection to xml
			try
			{
				XmlSerializer x = new XmlSerializer(typeof(ClipShowContent));

                // The file name comes from the content source, e.g. Local.xml, so each source has
                // exactly one library file.
                string targetFileName = string.Format(@"{0}\{1}.xml", GetLibraryDir(), cm.ContentSourceType.ToString());

                //before serialization, delete the old clips library
                if (File.Exists(targetFileName))
                {
                    try
                    {
                        File.Delete(targetFileName);
                    }
                    catch
                    {
                        //their may be a problem delexting because of file mapping, 
                        //but it will overwrite anyway                        
                    }
                }

                // StreamWriter truncates the file, so the earlier delete is not needed for the
                // overwrite to work.
                TextWriter w = new StreamWriter(targetFileName);
				
				x.Serialize(w, cm);
				w.Close();

                //return the newly serailized library
                return targetFileName;
			}
			catch (SystemException ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Writes only when the file does not exist yet, so an existing tag list is never replaced.
		/// </summary>
		public static void PersistTagFile(string[] source, string fileName)
		{
			//get the name of the tag file from the destination dir
			string targetDir = GetTagSettingsDir();

			XmlSerializer x = new XmlSerializer(typeof(string[]));
			string targetFileName = string.Format(@"{0}\{1}", targetDir, fileName);
			if (!File.Exists(targetFileName))
			{
				TextWriter w = new StreamWriter(targetFileName);
				x.Serialize(w, source);
				w.Close();
			}

		}

		private static string GetAsxTargetDir()
		{
			string pictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

			// Builds the path from the drive root of My Pictures, for example
			// C:\Users\Public\Videos\clipShow playlists.
			string targetDir = string.Format(@"{0}Users\Public\Videos\clipShow playlists", Path.GetPathRoot(pictures));

			if (!Directory.Exists(targetDir))
			{
				Directory.CreateDirectory(targetDir);
			}
			return targetDir;
		}

		public static string GetThumbnailDir()
		{
			return string.Format(@"{0}\{1}", GetUserProfileDir(), THUMBNAIL_DIR);
		}



		public static string GetTagSettingsDir()
		{
			return string.Format(@"{0}\{1}", GetUserProfileDir(), TAGS_DIR);
		}

        private static string GetLibraryDir()
        {

            return string.Format(@"{0}\{1}", GetUserProfileDir(), MEDIALIB_DIR);

        }


		private static string GetApplicationSettingsDir()
		{
			
			return string.Format(@"{0}\{1}", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), APP_WORK_DIR);
		}

		private static string GetUserProfileDir()
		{
			return string.Format(@"{0}\{1}", GetApplicationSettingsDir(), UserName());
		}


        /// <summary>
        /// Must build the same path as GetMediaLibrary and PersistMediaLibrary, so callers can
        /// check the file before loading it.
        /// </summary>
        public static string MediaLibraryPath(string contentLibName)
        {

            return string.Format(@"{0}\{1}.xml", GetLibraryDir(), contentLibName);
        }

	}

}
