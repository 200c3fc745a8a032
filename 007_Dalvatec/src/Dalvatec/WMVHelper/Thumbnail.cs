using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections;
using System.IO;
using SWindow = System.Windows.Window;
using System.Threading;
using System.Globalization;
using Dalvatec.ClipShow;

namespace Dalvatec.WMVHelper
{
	/// <summary>
	/// Represents a collection of methods that will handle a thumbnail event.
	/// </summary>
	public delegate void ThumbnailEventHandler(object sender, ThumbnailEventArgs e);

	/// <summary>
	/// Provides a set of methods to build JPG thumbnails for the files appearing in a media payload.
	/// </summary>
	public class Thumbnail
	{
		private ArrayList _mediaPayload;
		private MediaPlayer _mp;
		/// <summary>
		/// Occurs when a thumbnail file has been created.
		/// </summary>
		public event ThumbnailEventHandler ThumbnailAlert;
		/// <summary>
		/// Initializes a new instance of the Thumbnail class.
		/// </summary>
		public Thumbnail() { }
		public Thumbnail(ArrayList source, MediaPlayer mp)
		{
			_mediaPayload = source;
			_mp = mp;
		}
		/// <summary>
		/// Raises the ThumbnailAlert event and passes the event data.
		/// </summary>
		/// <param name="e">
		/// An instance of ThumbnailEventArgs containing event data for the event occurring.
		/// </param>
		protected virtual void OnThumbnailAlert(ThumbnailEventArgs e)
		{
			if (ThumbnailAlert != null)
			{
				ThumbnailAlert(this, e);
			}
		}
		/// <summary>
		/// Determines whether the thumbnail extraction process is exceptional in some way.
		/// </summary>
		/// <param name="sourceFilePath">
		/// The path of the source media file.
		/// </param>
		/// <returns>
		/// A flag indicating the outcome of the thumbnail extraction error test.
		/// </returns>
		private bool IsThumbnailException(string sourceFilePath)
		{
			bool rv = false;

			// Files with these extensions always get a title card and are never played for a
			// frame. The extension is compared in lowercase, so ".MP4" matches too.
			switch (Path.GetExtension(sourceFilePath).ToLower())
			{
				case ".mov":

					rv = true;
					break;

				case ".mp4":

					rv = true;
					break;

				case ".mts":

					rv = true;
					break;

				case ".m2ts":

					rv = true;
					break;

				case ".m2t":

					rv = true;
					break;

				default:

					rv = false;
					break;
			}

			return rv;
		}
		/// <summary>
		/// Creates an image (icon) depicting the item title in white on a steel blue background.
		/// </summary>
		/// <param name="tp">
		/// An instance of the ThumbnailPayloadItem class storing information pertinent to
		/// the source disk file, and the extracted thumbnail.
		/// </param>
		internal static void CreateImageThumbnail(ThumbnailPayloadItem tp)
		{
			// The title is drawn uppercase at 48 units in Segoe UI. It wraps inside 320 wide by
			// 240 high and starts 5 down from the top.
			FormattedText ft = new FormattedText(tp.Title.ToUpper(), CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Segoe UI"), 48, Brushes.White);

			ft.MaxTextHeight = 240;
			ft.MaxTextWidth = 320;
			ft.TextAlignment = TextAlignment.Left;

			RenderTargetBitmap rtb = new RenderTargetBitmap(320, 240, 0.0, 0.0, PixelFormats.Default);
			DrawingVisual dv = new DrawingVisual();

			Pen pen = new Pen(Brushes.Black, 2);
			// A frozen pen cannot be changed after this point.
			pen.Freeze();

			DrawingContext dc = dv.RenderOpen();
			dc.DrawRectangle(Brushes.SteelBlue, pen, new Rect(0.0, 0.0, 320.0, 240.0));
			dc.DrawText(ft, new Point(0, 5));
			dc.Close();
			rtb.Render(dv);

			BitmapSource source = BitmapFrame.Create(rtb);

			if (source != null)
			{
				JpegBitmapEncoder jpgEnc = new JpegBitmapEncoder();
				jpgEnc.Frames.Add(BitmapFrame.Create(source));

				// File.Create overwrites any existing file at the thumbnail path.
				using (Stream fs = File.Create(tp.ThumbnailTargetFilePath))
				{
					jpgEnc.Save(fs);
				}
			}
		}
		/// <summary>
		/// Builds a 320x240-pixel thumbnail for each 
		/// file appearing in the MediaPayload.
		/// </summary>
		/// <param name="extractThumbnails">
		/// To extract the thumbnail graphics, pass true.
		/// Otherwise, if you only want to create an image thumbnail, 
		/// passin false.
		/// </param>
		/// <returns>
		/// A flag indicating whether the alogorithm executed as expected (true),
		/// or did not terminate normally (false).
		/// </returns>
		public bool BuildThumbnails(bool extractThumbnails)
		{
			int t = 0;														// cumulative number of files processed

			foreach (ThumbnailPayloadItem tp in _mediaPayload)
			{
				// The 100-item cap stops only extraction runs. When extractThumbnails is false,
				// title cards keep being made past 100, so t can exceed 100.
				if (t >= 100)														// ensure that there are no more than 100 thumbnail files to extract
				{
					if (extractThumbnails == true)
					{
						break;
					}
				}

				if (File.Exists(tp.SourceMediaFilePath) == true && File.Exists(tp.ThumbnailTargetFilePath) == false)
				{
					// if the source file exists, and the jpg target file does not,
					// then process the thumbnail (autogenerated or video extracted)
					if (IsThumbnailException(tp.SourceMediaFilePath) == true)
					{
						CreateImageThumbnail(tp);

						// the list UI is told of a title card too
						OnThumbnailAlert(new ThumbnailEventArgs(tp.ThumbnailTargetFilePath));
					}
					else
					{
						if (extractThumbnails == true)
						{

							// extract the thumbnail a random 10 to 45 seconds,
							TimeSpan position = new TimeSpan();

							// A StartFrame of 0 means no fixed time was given, so a random
							// position is used. Any other value is taken as whole seconds.
							if (tp.StartFrame.Equals(0))
							{
								// random (new)
								Random rnd = new Random((int)DateTime.Now.Ticks);
								// Next has an exclusive upper bound, so this picks a whole second
								// from 10 to 44. A new Random is seeded from the clock for each
								// item.
								position = new TimeSpan(0, 0, rnd.Next(10, 45));
							}
							else
							{
								// constant
								position = new TimeSpan(0, 0, tp.StartFrame);
							}

							try
							{
								// The previous media is stopped before the next file is opened on
								// the same shared player.
								this._mp.Stop();
								this._mp.Open(new Uri(tp.SourceMediaFilePath));
								// The volume is muted so the preview plays without sound.
								this._mp.Volume = 0;
								this._mp.Position = position;
								this._mp.Play();
								// This blocks the calling thread for four seconds while the player
								// opens and plays from the chosen position. Only after this wait
								// is the current frame drawn with DrawVideo.
								Thread.Sleep(4000);

								RenderTargetBitmap rtb = new RenderTargetBitmap(320, 240, 0.0, 0.0, PixelFormats.Pbgra32);	// renders a 320x240 pixel snaphot
								DrawingVisual dv = new DrawingVisual();
								DrawingContext dc = dv.RenderOpen();
								dc.DrawVideo(_mp, new System.Windows.Rect(0.0, 0.0, 320.0, 240.0));
								dc.Close();
								rtb.Render(dv);

								BitmapSource source = BitmapFrame.Create(rtb);

								if (source != null)
								{
									JpegBitmapEncoder jpgEnc = new JpegBitmapEncoder();
									jpgEnc.Frames.Add(BitmapFrame.Create(source));

									using (Stream fs = File.Create(tp.ThumbnailTargetFilePath))
									{
										jpgEnc.Save(fs);
									}
								}
								_mp.Stop();

							}
							catch
							{
								// If we are unable to extract the video frame 
								// as an image (e.g., because there is a driver problem),
								// then automatically create an image thumbnail instead,
								CreateImageThumbnail(tp);
							}

							// fire off a thumbnail alert, because it is vital that we know that the thumbnail
							// needs to be updated in the list UI
							ThumbnailEventArgs e = new ThumbnailEventArgs(tp.ThumbnailTargetFilePath);
							OnThumbnailAlert(e);
							t += 1;
						}
						else
						{
							// a thumbnail file is missing, and ExtractThumbnails = false,
							// so give this one an auto-generated thumbnail
							// rather than waiting for a video frame to be extracted.
							CreateImageThumbnail(tp);

							// fire off a thumbnail alert, because it is vital that we know that the thumbnail
							// needs to be updated in the list UI
							ThumbnailEventArgs e = new ThumbnailEventArgs(tp.ThumbnailTargetFilePath);
							OnThumbnailAlert(e);
							t += 1;
						}
					}
				}
			}

			if (t < 100)													// fewer than 100 files were processed, so the payload is done; clear the list
			{
				// The list is cleared only when fewer than 100 items were counted, so a run that
				// hits the limit keeps the payload and a later call can carry on. Items that
				// already have a JPEG are skipped by the File.Exists test, so they are not redone.
				_mediaPayload.Clear();
			}

			// if the limit was reached, t will be 100
			return (t == 100);
		}
	}
}
