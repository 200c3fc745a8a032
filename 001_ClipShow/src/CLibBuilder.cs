/*
 * Acts as a Media Center list maker. The host reports each pick through ItemAdded and ItemRemoved,
 * which keep the byte, time and item totals it reads back against fixed caps. Launch resets the
 * run state and starts ProcessList on a background thread. That thread counts every file under the
 * chosen folders, reads each file's metadata through the reader while updating the fraction done,
 * then saves a clip collection and a keyword-grouped media library before raising Completed.
 * _count, _itemCtr and _progressPercentage are written on that thread and read by the host through
 * PercentComplete, and Cancel only sets a flag that mutes progress events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.UI;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.ListMaker;
using Dalvatec.WMVHelper;

namespace ClipShow
{
	public class CLibBuilder : IAddInModule, IListMakerApp
	{
		#region Private Members
		private long _byteUsed;
		private int _itemUsed;
		private float _progressPercentage;
		/// <summary>
		/// 700 MB in bytes (700 × 1024 × 1024), reported through ByteCapacity.
		/// </summary>
		private Int64 _byteCap = 734003200;
		/// <summary>
		/// Three hours, reported through TimeCapacity; CapacityFormat declares the capacity time
		/// based.
		/// </summary>
		private TimeSpan _timeCap = new TimeSpan(3, 0, 0);
		private TimeSpan _timeUsed = new TimeSpan(0, 0, 0);
		private int _itemCap = 15;
		private Reader _wmvReader = new Reader();
		private System.Collections.ArrayList _result = new ArrayList();
		private ListMakerList _lml;
		private TimeSpan _timeRemaining = TimeSpan.Zero;
		private System.Threading.Thread _thread;
		private bool _fCancel = false;
		#endregion

		#region constructor
		public CLibBuilder()
		{

		}
		#endregion

		#region IAddInModule Members
		public void Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo)
		{

		}

		public void Uninitialize()
		{

		}
		#endregion

		#region IListMakerApp Members
		public string PageTitle
		{
			get { return "Create clipShow playlist"; }
		}

		public Uri MainIcon
		{
			get { return null; }
		}

		public Uri StatusBarIcon
		{
			get { return null; }
		}

		public Uri ViewListIcon
		{
			get { return null; }
		}

		public string ViewListButtonTitle
		{
			get { return "View playlist"; }
		}

		public string SaveListButtonTitle
		{
			get { return "Save playlist"; }
		}

		public string ViewListPageTitle
		{
			get { return "View playlist"; }
		}

		public string CreatePageTitle
		{
			get { return "clipShow playlist setup"; }
		}

		public virtual long ByteUsed
		{
			get { return _byteUsed; }
		}

		public virtual float PercentComplete
		{
			get { return _progressPercentage; }
		}

		public virtual int ItemUsed
		{
			get { return _itemUsed; }
		}

		public virtual void Repeat(ListMakerList list)
		{
			Launch(list);
		}

		public virtual bool Repeatable
		{
			get { return false; }
		}

		public virtual bool ShowCapacityAsPercentage
		{
			get { return false; }
		}

		public virtual TimeSpan TimeUsed
		{
			get { return _timeUsed; }
		}

		public virtual bool CanProceed
		{
			get 
			{
				// Reading this clears the cancel flag, so a run started after Cancel raises
				// progress events again.
				_fCancel = false;
				return true; 
			}
		}

		public bool IsPercentCompleteKnown
		{
			get { return true; }
		}

		public bool IsTimeRemainingKnown
		{
			get { return false; }
		}

		public virtual TimeSpan TimeRemaining
		{
			get { return _timeRemaining; }
		}

		public virtual void RemoveAllItems()
		{
			_byteUsed = 0;
			_timeUsed = TimeSpan.Zero;
			_itemUsed = 0;
		}

		public virtual void Launch(ListMakerList list)
		{
			_progressPercentage = 0;
			// A fixed 20-second figure; IsTimeRemainingKnown tells the host that no real estimate
			// exists.
			_timeRemaining = new TimeSpan(0, 0, 20);
			_lml = list;
			// A repeated launch on the same instance starts its counts and results afresh, with
			// the handler added once.
			_count = 0;
			_itemCtr = 0;
			_result = new ArrayList();
			_wmvReader.ReaderAlert -= new Dalvatec.WMVHelper.ReaderEventHandler(wmvReader_ReaderAlert);
			_wmvReader.ReaderAlert += new Dalvatec.WMVHelper.ReaderEventHandler(wmvReader_ReaderAlert);

			// Launch returns at once; the host learns the outcome only from ProgressChanged and
			// Completed, both raised on this thread.
			_thread = new Thread(new ThreadStart(ProcessList));
			_thread.Name = "ProcessListThread";
			_thread.IsBackground = true;
			_thread.Priority = ThreadPriority.Normal;
			_thread.Start();
		}

		/// <summary>
		/// Advances the same counter as WriteItem, so the fraction can pass 1, and OnProgressUpdate
		/// then drops the event.
		/// </summary>
		private void wmvReader_ReaderAlert(object sender, Dalvatec.WMVHelper.ReaderEventArgs e)
		{
			_itemCtr++;
			_progressPercentage = (float)_itemCtr / (float)_count;
			OnProgressUpdate(null, null);
		}

		private int _count;
		private int _itemCtr;

		public event EventHandler ProgressChanged;

		public event EventHandler Completed;

		/// <summary>
		/// Adds one to _count for each non-folder item, descending into folders and skipping null
		/// entries; it only adds, so Launch zeroes _count first.
		/// </summary>
		private void GetTrueCount(ListMakerList source)
		{
			foreach (ListMakerItem lmi in source)
			{
				if (lmi != null)
				{
					if (lmi.MediaTypes == MediaTypes.Folder)
					{
						GetTrueCount(lmi.Children);
					}
					else
					{
						_count++;				
					}
				}
			}
		}

		private void ProcessList()
		{
			this.OnProgressUpdate(null, null);
			// Counting comes before reading so the progress fraction has its denominator: a folder
			// holding three files plus one lone file give _count 4, and each read in WriteItem
			// adds 0.25.
			GetTrueCount(_lml);

			foreach (ListMakerItem lmi in _lml)
			{
				WriteItem(lmi);
			}

			// Nothing was chosen, so there is nothing to save.
			if (_result.Count == 0)
			{
				OnCompletionEvent(null, null);
				return;
			}

			//Persist meta data
			Dalvatec.ClipShow.ClipCollection ps = new Dalvatec.ClipShow.ClipCollection();
			ps.Name = _lml.ListTitle;
			Dalvatec.ClipShow.ClipItem cl = new Dalvatec.ClipShow.ClipItem();
			cl.Keywords = "ALL";
			cl.Name = _lml.ListTitle;

			Random r = new Random((int)DateTime.Now.Ticks);
			// Picks a random clip as the collection thumbnail.
			int idx = r.Next(0, _result.Count);
			 
			// The early return above leaves at least one entry, so Next(0, Count) yields an index
			// inside the list.
			Dalvatec.ClipShow.MediaMetaData mtd = (Dalvatec.ClipShow.MediaMetaData)_result[idx];
			cl.ThumbnailUrl = mtd.ThumbnailUrl;

			cl.Count = _result.Count;
			cl.MediaItems.AddRange(_result);

			ps.Items.Add(cl);

			//flush thumbnails to disk, sync process
			_wmvReader.PersistThumbnailWork();

			Dalvatec.ClipShow.Storage _st = new Dalvatec.ClipShow.Storage();
			_st.PersistChannel(ps, false);
			
			//use the media library to organize all md by keyword/tag
			Dalvatec.ClipShow.ClipShowContent sc = new Dalvatec.ClipShow.ClipShowContent();
			sc.ContentSourceName = _lml.ListTitle;
			sc.MediaItems.AddRange(_result);
			sc.WatchFolders = true;

			Topics tp = new Topics();
			ArrayList tpcs = tp.BuildTopics(sc);

			//take top n numbers
			int topCount = tpcs.Count - Convert.ToInt32(tpcs.Count * 0.15);

			Dalvatec.ClipShow.ClipItem _allMedia = new Dalvatec.ClipShow.ClipItem();
			_allMedia.Count = _result.Count;
			_allMedia.Keywords = "ALL";
			_allMedia.Name = "All Media";
			 
			// This first clip's thumbnail fronts the All Media entry, which goes ahead of the
			// topic channels; the list is not empty because it holds _result.
			Dalvatec.ClipShow.MediaMetaData mtd2 = (Dalvatec.ClipShow.MediaMetaData)sc.MediaItems[0];
			_allMedia.ThumbnailUrl = mtd2.ThumbnailUrl;

			sc.KeywordItems.Add(_allMedia);

			//build the actual channel content only from top N numbers...
			int currTopCount = tpcs.Count;
			foreach (ClipTopic clp in tpcs)
			{
				 Dalvatec.ClipShow.ClipItem _item = BuildChannel(clp.Topic,
						clp.Keywords, clp.MediaCount, clp.ThumbnailSample);

				 sc.KeywordItems.Add(_item);
				
				// Counts down the channels not yet added, so channels are added until only the
				// cut-off share is left.
				currTopCount--;

				// With 20 topics and topCount 17, the loop stops once currTopCount falls to 3,
				// after 17 channels; a single topic gives topCount 1 and one channel.
				if (currTopCount <= tpcs.Count - topCount) break;
			}

			_st.PersistMediaLibrary(sc);

			OnCompletionEvent(null, null);
		}

		private static Dalvatec.ClipShow.ClipItem BuildChannel(string channelName, string keywords,
			long videoCount, string thumbNail)
		{

			Dalvatec.ClipShow.ClipItem _item = new Dalvatec.ClipShow.ClipItem();
			_item.Name = channelName;
			_item.Keywords = keywords;
			_item.Count = videoCount;
			_item.ThumbnailUrl = thumbNail;
			return _item;
		}

		/// <summary>
		/// Raises ProgressChanged with null sender and arguments, only while the fraction is at
		/// most 1 and Cancel has not set the flag.
		/// </summary>
		private void OnProgressUpdate(object source, EventArgs e)
		{
			if (_progressPercentage <= 1.0f && _fCancel == false)
			{
				if (ProgressChanged != null)
				{
					ProgressChanged(null, null);
				}
			}
		}

		/// <summary>
		/// Raised on the worker thread with null sender and arguments.
		/// </summary>
		private void OnCompletionEvent(object source, EventArgs e)
		{
			if (Completed != null)
			{
				Completed(null, null);
			}
		}

		/// <summary>
		/// Walks folders depth first in list order, so _result follows the order of the files under
		/// the chosen items; each file adds one metadata record and one progress step.
		/// </summary>
		private void WriteItem(ListMakerItem lmi)
		{
			if (lmi.MediaTypes == MediaTypes.Folder)
			{
				foreach (ListMakerItem item in lmi.Children)
				{
					WriteItem(item);
				}
			}
			else
			{
				_result.Add(_wmvReader.ReadMetaData(lmi.FileName));
				_itemCtr++;
				_progressPercentage = (float)_itemCtr / (float)_count;
				OnProgressUpdate(null, null);
			}            
		}

		public virtual CapacityFormat CapacityFormat
		{
			get { return CapacityFormat.TimeBased; }
		}

		/// <summary>
		/// Undoes ItemAdded's totals for the removed item.
		/// </summary>
		public virtual void ItemRemoved(ListMakerItem item)
		{
			_byteUsed -= item.ByteSize;
			_timeUsed -= item.Duration;
			_itemUsed--;
		}

		public virtual int ItemCapacity
		{
			get { return _itemCap; }
		}

		public virtual bool ShowRemainingCapacity
		{
			get { return false; }
		}

		public virtual bool IsOrderImportant
		{
			get { return false; }
		}

		public virtual MediaTypes SupportedMediaTypes
		{
			get
			{
				return MediaTypes.AudioVideoFiles;
			}
		}

		/// <summary>
		/// Adds the item's size, its duration and one item to the totals the host compares with the
		/// caps.
		/// </summary>
		public virtual void ItemAdded(ListMakerItem item)
		{
			_byteUsed += item.ByteSize;
			_timeUsed += item.Duration;
			_itemUsed += 1;
		}

		public virtual TimeSpan TimeCapacity
		{
			get { return _timeCap; }
		}

		public virtual long ByteCapacity
		{
			get { return _byteCap; }
		}

		/// <summary>
		/// Resets totals and progress and sets the flag, which only OnProgressUpdate reads.
		/// </summary>
		public virtual void Cancel()
		{
			_byteUsed = 0;
			_timeUsed = new TimeSpan(0, 0, 0);
			_itemUsed = 0;
			_progressPercentage = 0;
			_timeRemaining = TimeSpan.Zero;
			_fCancel = true;
		}

		public bool Succeeded
		{
			get { return true; }
		}

		public Exception FailureReason
		{
			get { return null; }
		}

		#endregion
	}
}
