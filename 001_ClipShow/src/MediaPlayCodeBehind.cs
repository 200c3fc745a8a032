using System;
using System.Collections;
using System.Diagnostics;
using System.IO;

using Microsoft.MediaCenter.UI;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;

using Microsoft.Search.Interop;

using Dalvatec.WMVHelper;
using Dalvatec.ClipShow;


namespace ClipShow
	{
	public class MediaPlayCodeBehind : CoreUICodeBehind
		{
		private	Choice				_myChannelSource    =   new Choice();			// input to playback view
		private Command 			_playVideo          =   new Command();			// starts playlist playing
		private Command				_goFader            =   new Command();			// routes playback to next video
		private Command				_fadeVideo          =   new Command();			// starts video fading process
		private Command				_flashDialog        =   new Command();			// displays flash message

		private ClipCollection 		_currentChannel     =   null;					// current playlist definition		
		private ClipItem 			_currentTopic       =   null;					// current playlist seed
		private ClipShowContent		_currentLibrary     =   null;					// current playlist source

		private string				_clipSessionTitle	=	"";						// currently playing media library name
		private string				_flashDialogMessage	=	"";						// message to display
		private string				_lastTitleValue		=	"";						// last cumenwatch description displayed
		private TimeSpan			_lastStartPosition;									// last random start position used

		private const int			NOTIFY_TIMER		=	10000;					// number of milliseconds before ending when to raise countdown
		private const string		SNAG_ALL_TITLE		=	"All snags";			// title for snag collection
		private bool				_fullScreen			=	false;					// full screen flag
		private Command 			_comeBackFromFullScreen = new Command();		// stop communicating with Media Experience		

		public MediaPlayCodeBehind() : base()
			{
			ArrayListDataSet	buttonSource = new ArrayListDataSet();

			buttonSource.Add(new CommandBarItem("Browse" , "browse my media") );
			buttonSource.Add(new CommandBarItem("Duration" , "set current playlist playback length") );
			buttonSource.Add(new CommandBarItem("Shuffle" , "shuffle current playlist") );			
			buttonSource.Add(new CommandBarItem("Snag" , "save currently playing clip from '{0}' to watch again later") );			
			buttonSource.Add(new CommandBarItem("Linked" , "show media items that are like '{0}'") );				
			buttonSource.Add(new CommandBarItem("End" , "end current playlist and close") );

			this.AddCommandBarItems(buttonSource);
			_myChannelSource.Options = new Storage().GetMyCollections();
			}

		/// <summary>
		/// process all media marked with the snag flag
		/// </summary>
		/// <returns></returns>
		public static ArrayListDataSet BuildChannelAllSnags()
			{
			ArrayListDataSet		newMediaList		= new ArrayListDataSet();
			Storage					storageProvider		= new Storage();
			ClipShowContent			snagLibrary			= storageProvider.GetSnagCollection();

			foreach (MediaMetaData snagItem in  snagLibrary.MediaItems)
				foreach (SnagItem itemSnag in  snagItem.SnagList)
					{
					// Each snag becomes its own clone of the source item. This lets one file
					// appear once per saved moment, each with its own start and length.
					MediaMetaData	contextItem		= snagItem.Clone();

					// adjust name
					contextItem.Title = string.Format("{0} ({1})", snagItem.Title, itemSnag.SnagName);
					// If a snag has no thumbnail file of its own, it falls back to the source
					// item's thumbnail.
					if (File.Exists(itemSnag.ThumbnailUrl))
						{
						contextItem.Thumbnail = new Image(BuildImagePath(itemSnag.ThumbnailUrl));
						}
					else
						{
						contextItem.Thumbnail = new Image(BuildImagePath(contextItem.ThumbnailUrl));
						}
					contextItem.SnagClipLength = itemSnag.ClipLength;
					contextItem.SnagTimeSpan = itemSnag.ItemTimeSpan.ToString();
					contextItem.IsSnagItem = true;

					newMediaList.Add(contextItem);
					}

			return newMediaList;
			}

		/// <summary>
		/// given parent item, find all matching snag items
		/// </summary>
		/// <param name="parent"></param>
		/// <returns></returns>
		public static ArrayListDataSet BuildChannelFromSnags(MediaMetaData parent)
			{
			ArrayListDataSet	newMediaList		= new ArrayListDataSet();
			string				originalTitle		= parent.Title;

			foreach (SnagItem itemSnag in  parent.SnagList)
				{
				MediaMetaData	contextItem		= parent.Clone();

				// adjust name
				contextItem.Title = string.Format("{0} ({1})", originalTitle, itemSnag.SnagName);
				if (File.Exists(itemSnag.ThumbnailUrl))
					{
					contextItem.Thumbnail = new Image(BuildImagePath(itemSnag.ThumbnailUrl));
					}
				else
					{
					contextItem.Thumbnail = new Image(BuildImagePath(contextItem.ThumbnailUrl));
					}
				contextItem.SnagClipLength = itemSnag.ClipLength;
				contextItem.SnagTimeSpan = itemSnag.ItemTimeSpan.ToString();
				contextItem.IsSnagItem = true;

				newMediaList.Add(contextItem);
				}

			return newMediaList;
			}

		/// <summary>
		/// process all media who's keywords match topic in the specified library
		/// </summary>
		/// <param name="clipItem"></param>
		/// <param name="sourceLib"></param>
		/// <returns></returns>
		public static ArrayListDataSet BuildChannelFromAll(ClipItem clipItem , Choice sourceLib)
			{
			ArrayListDataSet	newMediaList			= new ArrayListDataSet();
			string				topicKeywords			= clipItem.Keywords;

            foreach (ClipShowContent myCs in sourceLib.Options)                
				{
				foreach (MediaMetaData mmd in myCs.MediaItems)
					{
					// Items titled "N/A" are always left out.
					if (!mmd.Title.Equals("N/A"))
						{							
						// The topic "ALL" takes every item without checking keywords.
						if (topicKeywords.Equals("ALL"))
							{
							// The thumbnail is set on the shared library item itself, not on a
							// copy.
							mmd.Thumbnail = new Image(CoreUICodeBehind.BuildImagePath(mmd.ThumbnailUrl));
							newMediaList.Add(mmd);
							}
						else
							{							
							// Topics list keywords separated by ';'. An item joins on its first
							// matching keyword, and the Contains test keeps an item that appears
							// in several libraries from being added twice.
							foreach (string keyword in topicKeywords.Split(';'))
								{
								// determine membership
								if (CoreUICodeBehind.CheckForKeyword(mmd , keyword))
									{
									if (newMediaList.Contains(mmd))
										{
										break;
										}
									
									mmd.Thumbnail = new Image(CoreUICodeBehind.BuildImagePath(mmd.ThumbnailUrl));							
									newMediaList.Add(mmd);
									break;
									}                                
								}
							}
						}
					}
				}

			return newMediaList;
			}

		/// <summary>
		/// wrap dialog present and set message
		/// </summary>
		/// <param name="dialogMessage"></param>
		/// <param name="invokeNow"></param>
		public void ShowFlashMessage(string dialogMessage, bool invokeNow)
			{
			this.FlashMessageText = dialogMessage;
			if (invokeNow)
				{
				_flashDialog.Invoke();
				}            
			}

		/// <summary>
		/// entry point to create new playlist
		/// </summary>
		/// <param name="keywords"></param>
		/// <param name="cm"></param>
		/// <returns></returns>
		public ArrayListDataSet BuildChannel(string keywords , ClipShowContent cm)
			{
			_currentLibrary = cm;       // cache clip content               

			ArrayList		frags	= cm.MediaItems;
			ArrayListDataSet	newMediaList = new ArrayListDataSet();

			foreach (MediaMetaData mmd in frags)
				{				
				if (!mmd.Title.Equals("N/A"))
					{							
					// Same filtering rules as BuildChannelFromAll, but limited to one library;
					// that library is cached for later topic changes.
					if (keywords.Equals("ALL"))
						{
						mmd.Thumbnail = new Image(CoreUICodeBehind.BuildImagePath(mmd.ThumbnailUrl));
						newMediaList.Add(mmd);
						}
					else
						{							
						foreach (string keyword in keywords.Split(';'))
							{							
							if (CoreUICodeBehind.CheckForKeyword(mmd , keyword))
								{
								if (newMediaList.Contains(mmd))
									{
									break;
									}
										
								mmd.Thumbnail = new Image(CoreUICodeBehind.BuildImagePath(mmd.ThumbnailUrl));							
								newMediaList.Add(mmd);
								break;
								}								
							}
						}
					}
				}

			return newMediaList;
			}
				    
		/// <summary>
		/// this is the working body of the program
		/// </summary>
		public void PlayClip()
			{					
			try
				{
				if (!File.Exists(CurrentUrl))
					{
					ShowFlashMessage(string.Format("Media '{0}' was not found" , CurrentUrl) , true);
					return;
					}			
				
				// The position can only be set after PlayMedia has loaded the file, so these two
				// steps must stay in this order.
				AddInHost.Current.MediaCenterEnvironment.PlayMedia(MediaType.Video, CurrentUrl , false);
				// Skip is read before the clip mode is tested: a snag restores its own clip length there.
				TimeSpan start = Skip;
				if (_currentChannel.PlayClips)
					{
					AddInHost.Current.MediaCenterEnvironment.MediaExperience.Transport.Position = start;
					}
				}
			catch (SystemException exp)
				{
				ShowFlashMessage(exp.Message , true);		
				}
			finally
				{
				// invoke command to notify player state changed
				_playVideo.Invoke();
				}
			}

		/// <summary>
		/// create new target channel based on index from a source
		/// </summary>
		/// <param name="sourceChannel"></param>
		/// <param name="channelItemIndex"></param>
		/// <returns></returns>
		private ArrayListDataSet BuildChannel(ClipCollection sourceChannel , int channelItemIndex)
			{
			ClipItem		cc				= (ClipItem) sourceChannel.Items[channelItemIndex];
			ClipShowContent	cm				= new ClipShowContent();
			cm.MediaItems.AddRange(cc.MediaItems);

			return BuildChannel(cc.Keywords , cm);
			}               

		/// <summary>
		/// change clip play length value
		/// </summary>
		private void ChangeClipLength()
			{
			// The new length is shown, saved as the default and then announced, so observers read
			// the stored value.
			_currentChannel.IncrementClipLength();                
			this.ShowFlashMessage(string.Format("Clip play length is {0}" , _currentChannel.ClipLength)  , true);

			// store value to configuration file
			AppSettings.DefaultClipLength = _currentChannel.ClipLength;  

			// signal all observers that clip length changed                
			ClipNotification.Invoke();   
			}     					   		
		
		/// <summary>
		/// construct collection for primary video view
		/// </summary>
		public MediaList2 MediaVideoChildren
			{
			get
				{
				// grab parent item
				MediaListItem		mediaVideoEntry		= (MediaListItem) VideoMetaData3[_currentShowingVideoIndex];
				MediaList2	mediaVideoCollection	= new MediaList2();

				Topics topicProvider = new Topics();
				string queryString	=	topicProvider.BuildSingleTopic(mediaVideoEntry.SourceItem);

				BuildLibraryOptions(false, false);
				ArrayListDataSet	frags			= PopulateMediaLibrary();

				for (int i = 0; i < frags.Count; i++)
					{
					MediaMetaData	mmd			=	(MediaMetaData)(frags[i]);
			                    
					// An item is added at most once, on its first matching keyword. This list does
					// not filter out "N/A" titles.
					foreach (string keyword in queryString.Split(';'))
						{
						if (CoreUICodeBehind.CheckForKeyword(mmd , keyword))
							{
							MediaListItem mis	= new MediaListItem();
							mis.SourceItem  = mmd;
							mediaVideoCollection.Add(mis);
								
							// end checking
							break;
							}                                
						}
					}

				return mediaVideoCollection;							            
				}
			}

		/// <summary>
		/// swtich playlist from within playback view
		/// </summary>
		/// <param name="newChannel"></param>
		/// <param name="forceReplay"></param>
		public void ChangeTopic(ClipItem  newChannel , bool forceReplay)
			{				                
			// The index is reset before PlayClip, because PlayClip reads the item at the current
			// index.
			VideoMetaData3	 = CoreUICodeBehind.AddItems(BuildChannel(newChannel.Keywords , _currentLibrary));
			_currentTopic = newChannel;

			// The index is reset before PlayClip, because PlayClip reads the item at the current
			// index.
			CurrentFocusVideoIndex	 = 0;
			_currentShowingVideoIndex = 0;
			if (forceReplay)
				{
				// fade					
				if (AppSettings.UseEffects)
					{
					_fadeVideo.Invoke();
					}

				PlayClip();

				RemoteActivity = true;
				}
			}

		/// <summary>
		/// currently selected video use effects
		/// </summary>
		public bool UseEffects
			{
			get
				{
				return AppSettings.UseEffects;
				}
			}

		/// <summary>
		/// countdown use status
		/// </summary>
		public bool UseNotification
			{
			get
				{
				// The countdown is offered only when a clip is longer than NOTIFY_TIMER. For
				// example, a length of 30000 shows the countdown after 20000.
				return _currentChannel.PlayClips && (_currentChannel.ClipLengthInSeconds - NOTIFY_TIMER > 0);
				}
			}

		/// <summary>
		/// number of seconds remaining before countdown is shown
		/// </summary>
		public int NotifyLength
			{
			get
				{
				if (_currentChannel.PlayClips)
					{
					// The result is in the same units as the clip length, so NOTIFY_TIMER is taken
					// as 10000 of those units.
					return _currentChannel.ClipLengthInSeconds - NOTIFY_TIMER;
					}
				else
					{
					MediaListItem contentItem = (MediaListItem) VideoMetaData3[_currentShowingVideoIndex];
					// A duration of -1 marks folders and other untimed items; for these the
					// countdown starts at once.
					if (contentItem.SourceItem.Duration.Equals(-1))
						{
						return 0;
						}

					return contentItem.SourceItem.Duration - NOTIFY_TIMER;
					}
				}
			}

		public string FlashMessageText
			{
			get
				{
				return _flashDialogMessage;
				}
			set
				{
				_flashDialogMessage = value;
				}
			}

		/// <summary>
		/// get length of current chunk of clip - time or something else
		/// </summary>
		public int CurrentLength
			{
			get
				{
				try
					{
					if (_currentChannel.PlayClips)
						{
						return this._currentChannel.ClipLengthInSeconds;					
						}
				
					MediaListItem contentItem = (MediaListItem) VideoMetaData3[_currentShowingVideoIndex];

					// test for folders or other items
					if (contentItem.SourceItem.Duration.Equals(-1))
						{
						// use duration pre-set value of 30 seconds
						return this._currentChannel.ClipLengthInSeconds;
						}

					return contentItem.SourceItem.Duration;
					}
				catch (SystemException exp)
					{
					EventLog.WriteEntry("clipShow.MediaPlay.CurrentLength" , exp.Message);
					// If the lookup fails, the fixed 30000 fallback keeps the timer running.
					return 30000;
					}				
				}
			}
		
		/// <summary>
		/// playback url of clip
		/// </summary>
		public string CurrentUrl
			{
			get
				{
				MediaListItem mediaVideoEntry = (MediaListItem) VideoMetaData3[_currentShowingVideoIndex];
				return mediaVideoEntry.SourceItem.Url;
				}
			}

		/// <summary>
		/// playing video title
		/// </summary>
		public string CurrentTitle
			{
			get
				{
				MediaListItem mediaVideoEntry = (MediaListItem) VideoMetaData3[_currentShowingVideoIndex];
				return GetDescriptionText(mediaVideoEntry.SourceItem , MetadataDescriptor.ItemTitle);
				}
			}

		/// <summary>
		/// save previous value for control switching on text
		/// </summary>
		public string LastTitle
			{
			get
				{
				return _lastTitleValue;
				}
			set
				{
				_lastTitleValue = value;
				}
			}

		/// <summary>
		/// skip to random point in media that will take clip length seconds to play
		/// </summary>
		public TimeSpan Skip
			{
			get
				{                  
				MediaListItem mediaVideoEntry = (MediaListItem) VideoMetaData3[_currentShowingVideoIndex];

				// Snag items always replay from their recorded position, whatever the clip mode
				// is.
				if (mediaVideoEntry.SourceItem.IsSnagItem)
					{
					// recover clip length that was used
					_currentChannel.ClipLength = mediaVideoEntry.SourceItem.SnagClipLength;

					// if in Snag mode, use cached value to jump to recorded position
					_lastStartPosition = TimeSpan.Parse(mediaVideoEntry.SourceItem.SnagTimeSpan);
					return _lastStartPosition;
					}

				if (_currentChannel.PlayClips)
					{
					// Seeding from the clock's tick count makes each call produce a different
					// start point; the cast keeps only the low 32 bits of the ticks.
					Random numGenerator = new Random((int) DateTime.Now.Ticks);    // use time value to ensure new random number are generated					
					int minTime =	1;
					// The start must leave room for a whole clip. For example, a 120000 ms source
					// with a 30000 length gives a range of 1 to 90000, so the clip always ends
					// before the source does.
					int	maxTime	=	mediaVideoEntry.SourceItem.Duration - this.CurrentLength;	// ensures that there is enough room in source to fill clip length defined

					// When the source is no longer than the clip length, playback starts at the
					// beginning and the start cached for snags is zero.
					if (minTime < maxTime)
						{
						// Random.Next excludes the upper bound, so the start is at least 1 and
						// below maxTime, measured in milliseconds.
						int		randomTime			= numGenerator.Next(minTime , maxTime);
						TimeSpan	skipResultEnd		= new TimeSpan(randomTime*TimeSpan.TicksPerMillisecond);		
						
						// cache for future operations
						_lastStartPosition	=	skipResultEnd;

						// return random number
						return skipResultEnd;					
						}
					else
						{
						// cache for future operations
						_lastStartPosition	=	new TimeSpan(0);

						return new TimeSpan(0);
						}
					}
				else
					{
					// cache for future operations
					_lastStartPosition	=	new TimeSpan(0);
					
					return new TimeSpan(0);                  
					}
				}
			}

		/// <summary>
		/// get current full screen status
		/// </summary>
		public Command FullScreen
			{
			get
				{
				return _comeBackFromFullScreen;
				}
			}

		public bool IsFullScreen
			{
			get
				{
				return _fullScreen;
				}
			set
				{
				_fullScreen = value;
				}
			}

		public static int FadeInterval
			{
			get
				{
				return 9000;
				}
			}
 
		/// <summary>
		/// title of next item in playlist - used for notification
		/// </summary>
		public string NextDescription
			{
			get
				{
				int nextIndex = _currentShowingVideoIndex + 1;
				// The next-item index wraps to the start, so the last item announces the first.
				if (nextIndex >= VideoMetaData3.Count)
				{
				nextIndex = 0;
				}

				try
					{
					MediaListItem mediaItemTarget = (MediaListItem) VideoMetaData3[nextIndex];
					return string.Format("Coming up next:{0}" , GetDescriptionText(mediaItemTarget.SourceItem , MetadataDescriptor.ItemTitle));
					}
				catch
					{
					return "Description not available";
					}
				finally
					{
					// initiate callback for countdown activity
					if (AppSettings.UseEffects)
						{
						_goFader.Invoke();
						}
					}
				}
			}

		/// <summary>
		/// title of playing vidoe - used for display
		/// </summary>
		public string CurrentDescription
			{
			get
				{
				try
					{						
					MediaListItem mediaItemTarget = (MediaListItem) VideoMetaData3[_currentShowingVideoIndex];
					string shortComment = GetDescriptionText(mediaItemTarget.SourceItem, MetadataDescriptor.ItemDescription);
					// When the description only repeats the title, only the creation month and
					// year are shown, for example "June 2006".
					if (shortComment.Equals(GetDescriptionText(mediaItemTarget.SourceItem , MetadataDescriptor.ItemTitle)))
						{
						return string.Format("{0}" , mediaItemTarget.SourceItem.CreationDateTime.ToString("MMMM yyyy"));
						}
					else
						{
						return string.Format("{0} ({1})" , GetDescriptionText(mediaItemTarget.SourceItem , MetadataDescriptor.ItemDescription) ,
							mediaItemTarget.SourceItem.CreationDateTime.ToString("MMMM yyyy"));
						}
					}
				catch
					{
					return "Description not available";
					}
				}
			}

		/// <summary>
		/// title to use in playback view header
		/// </summary>
		public string CurrentChannelTopic
			{
			get
				{				
				return string.Format("{0}-{1}" , _currentChannel.Name , _currentTopic.Name);
				}
			}

		/// <summary>
		/// currently executing playlist
		/// </summary>
		public ClipCollection CurrentChannel
			{
			get
				{
				return _currentChannel;
				}
			set
				{
				_currentChannel = value;
				
				// attempt to load runtime overrride and only save it once.
				_currentChannel.ClipLength = AppSettings.DefaultClipLength;

				// Pages built from browse set only the channel: its first topic (if it has one) and
				// the clips handed to the page are where topic changes start from.
				_currentTopic = _currentChannel.Items.Count > 0 ? (ClipItem) _currentChannel.Items[0] : new ClipItem();
				_currentLibrary = new ClipShowContent();
				foreach (MediaListItem clip in VideoMetaData3)
					{
					_currentLibrary.MediaItems.Add(clip.SourceItem);
					}
				}
			}

		/// <summary>
		/// descrption of currently playing library
		/// </summary>
		public string ClipSessionTitle
			{
			get
				{
				return this._clipSessionTitle;
				}
			set
				{                    
				_clipSessionTitle = value;
				}
			}

		// commands
		// invokes video player start
		public Command PlayMedia
			{
			get
				{
				return _playVideo;
				}
			}

		// invokes message box with text body
		public Command FlashMessage
			{
			get
				{
				return _flashDialog;
				}
			}

		/// <summary>
		/// builds playlist from source topics
		/// </summary>
		public void ChangeChannel()
			{
			// stop playing something
			StopPlayback();

			ClipCollection newChannel = (ClipCollection) this._myChannelSource.Chosen;

			VideoMetaData3	 = CoreUICodeBehind.AddItems(BuildChannel(newChannel , 0));
			CurrentFocusVideoIndex	 = 0;
			_currentShowingVideoIndex = 0;
			_currentChannel = newChannel;
                        
			// attempt to load runtime overrride and only save it once.
			_currentChannel.ClipLength = AppSettings.DefaultClipLength;

			// The first topic of the collection becomes the current topic, so a collection needs
			// at least one item.
			_currentTopic = (ClipItem) newChannel.Items[0];
			}

		/// <summary>
		/// build playlist from the 'all' topic
		/// </summary>
		/// <param name="sourceChannel"></param>
		/// <param name="sourceItems"></param>
		public void CreateChannel(ClipCollection sourceChannel , Choice sourceItems)
			{
			// Items are appended to the current list, which is not cleared first.
			foreach (MediaMetaData sourceEntry in sourceItems.Options)
				{
				MediaListItem mis = new MediaListItem();
				mis.SourceItem = sourceEntry;
				VideoMetaData3.Add(mis);
				}
			CurrentFocusVideoIndex = 0;
			_currentShowingVideoIndex = 0;
			_currentChannel = sourceChannel;                
			// attempt to load runtime overrride and only save it once.
			_currentChannel.ClipLength = AppSettings.DefaultClipLength;
			_currentTopic = (ClipItem) sourceChannel.Items[0];
			}                      

		/// <summary>
		/// continue playlist coming to the end of active view
		/// </summary>
		public void IncrementIndex()
			{
			try
				{
				_currentShowingVideoIndex++;
				// The index wraps to the start, so the playlist loops.
				if (_currentShowingVideoIndex >= VideoMetaData3.Count)
				{                          
				_currentShowingVideoIndex = 0;                                                                           
				}
				this.PlayClip();
				}
			catch (SystemException exp)
				{
				ShowFlashMessage(exp.Message , true);
				}
			}

		/// <summary>
		/// skip forward
		/// </summary>
		public void FadeAndPlay()
			{
			// Playback jumps to the focused item rather than the next one.
			this._currentShowingVideoIndex = this.CurrentFocusVideoIndex;                    
			PlayClip();                    

			// next command should force controls to display
			RemoteActivity = true;
			}

		/// <summary>
		/// cache current view index
		/// </summary>
		public int CurrentViewIndex
			{
			get
				{
				return _currentShowingVideoIndex;
				}
			set
				{
				_currentShowingVideoIndex = value;
				}
			}

		// control for fader action
		public Command FaderStart
			{
			get
				{
				return _goFader;
				}
			}

		public Command FadeVideo
			{
			get
				{
				return _fadeVideo;
				}
			}

		/// <summary>
		/// wrapper to process Topics collection from Storage output
		/// </summary>
		/// <param name="source"></param>
		public void BuildTopics(ClipCollection source)
			{
			ArrayListDataSet	mediaCache = new ArrayListDataSet();
            
			foreach (ClipItem sourceEntry in source.Items)
				{
				mediaCache.Add(sourceEntry);
				}
			ToplineChoices.Options = mediaCache;
			_currentChannel = source;        
			// attempt to load runtime overrride and only save it once.
			_currentChannel.ClipLength = AppSettings.DefaultClipLength;
			}

		/// <summary>
		/// emulates controls hiding from user input durring video playback
		/// </summary>
		public void CheckForRemoteActivity()
			{
			if (RemoteActivity == false)
				{
				// Controls hide on the first idle check only. Any remote activity clears the flag
				// for one check, which delays hiding.
				if (FlagHidden == false)
					{
					// hiding controls on first call                                                 
					FlagHidden = true;
					HideSelectionControls.Invoke();                                          
					ShowFlashMessage("Press 'OK' or Enter to toggle menu" , false);
					}
				}
			else
				{
				RemoteActivity = false;
				}            
			}

		/// <summary>
		/// create new media browser page to content related to current media
		/// 
		/// we spawn a new player view to avoid disposing the current page
		/// </summary>
		/// <returns></returns>
		public MediaBrowseCodeBehind BuildRelatedPage()
			{
			MediaListItem mediaVideoEntry = (MediaListItem) VideoMetaData3[_currentShowingVideoIndex];

			// A new view is built so the playing page is kept rather than disposed.
			MediaBrowseCodeBehind newView = new MediaBrowseCodeBehind(mediaVideoEntry.SourceItem);
			newView.CreatePlaylistMode = true;
            
			return newView;
			}                    

		/// <summary>
		/// notification message shown when switching to full screen
		/// </summary>
		private const string _fullScreenToolTip = "Press the back button to return to clipShow";

		/// <summary>
		/// move to MCE player window - some operations such as codec lookup need to be done here.
		/// </summary>
		public void PlayVMCFullScreen()
			{
			// because VMS does not provide feedback, we must provide in this app
			ShowDialog("clipShow" , _fullScreenToolTip , true);

			// The dialog is shown first because the full-screen player gives no hint about how to
			// return.
			AddInHost.Current.MediaCenterEnvironment.MediaExperience.GoToFullScreen();			
			}

		/// <summary>
		/// command bar button click router
		/// </summary>
		///<param name="commandIndex"></param>
		public void ProcessCommand(int commandIndex)
			{
			try
				{
				// These tests are independent ifs, and each command index matches at most one of
				// them.
				if (commandIndex == (int) CommandBarItem.CommandNames.Duration)
					{
					ChangeClipLength();
					}

				if (commandIndex == (int) CommandBarItem.CommandNames.Shuffle)
					{
					ShuffleClips();
					}

				if (commandIndex == (int) CommandBarItem.CommandNames.Snag)
					{
					// A start position only exists in clip mode, so snagging is refused in
					// full-length mode.
					if (this._currentChannel.PlayClips)
						{
						Storage			snagProvider	= new Storage();
						ClipShowContent	snagCont		= snagProvider.GetSnagCollection();
						MediaListItem	currentItem		= (MediaListItem) VideoMetaData3[_currentShowingVideoIndex];                        
						bool			itemExists		= false;

						foreach (MediaMetaData snagItem in snagCont.MediaItems)
							{
							// The "All snags" entry is a collection heading, not a source, so it
							// is never matched by URL.
							if (!snagItem.Title.Equals(SNAG_ALL_TITLE))
								{
								if (snagItem.Url.Equals(currentItem.SourceItem.Url))
									{
									SnagItem itemSnag = new SnagItem();
									// Numbering follows the count of existing snags. For example,
									// the third snag of a source is "clip #3", and its thumbnail
									// becomes "<dir>\<name>_clip #3.jpg".
									itemSnag.SnagName = string.Format("clip #{0}" , snagItem.SnagList.Count + 1);
									itemSnag.ItemTimeSpan = this._lastStartPosition.ToString();
									itemSnag.ClipLength = this._currentChannel.ClipLength;

									itemSnag.ThumbnailUrl = string.Format("{0}\\{1}_{2}.jpg" , Path.GetDirectoryName(currentItem.SourceItem.ThumbnailUrl) , 
										Path.GetFileNameWithoutExtension(currentItem.SourceItem.ThumbnailUrl) , itemSnag.SnagName);

									snagItem.SnagList.Add(itemSnag);
									itemExists = true;
									break;
									}
								}
							}
        
						// A source with no earlier snags gets a new entry, with this snag as "clip
						// #1".
						if (! itemExists)
							{
							SnagItem itemSnag = new SnagItem();
							itemSnag.SnagName = string.Format("clip #1" );
							itemSnag.ItemTimeSpan = this._lastStartPosition.ToString();
							itemSnag.ClipLength = this._currentChannel.ClipLength;

							itemSnag.ThumbnailUrl = string.Format("{0}\\{1}_{2}.jpg" , Path.GetDirectoryName(currentItem.SourceItem.ThumbnailUrl) , 
								Path.GetFileNameWithoutExtension(currentItem.SourceItem.ThumbnailUrl) , itemSnag.SnagName);

							MediaMetaData mmv = currentItem.MmdSourceItem;
							mmv.SnagList.Add(itemSnag);

							snagCont.MediaItems.Add(mmv);
							}
						// The whole collection is written back after each snag.
						snagProvider.PersistSnagCollection(snagCont);
                        
						ShowDialog("clipShow" , "Clip has been snagged." , true);
						}
					else
						{
						ShowDialog("clipShow" , "Please change Duration from 'All' to snag this clip." , true);
						}
					}

				if (commandIndex == (int) CommandBarItem.CommandNames.End)
					{                    
					// stop playing
					StopPlayback();                    

					// tell host to stop
					AddInHost.Current.ApplicationContext.CloseApplication();
					}
				}
			catch (SystemException exp)
				{
				ShowFlashMessage(exp.Message , true);
				}
			}

        public Choice ChannelSources
			{
			get
				{
				return _myChannelSource;
				}
			}

		internal void FPC(object Val)     
			{      
			string s = (string) Val;      			 
			
			// Property-change notices must be raised on the application thread. Calls from other
			// threads queue a call back to this method with the same name.
			if (Application.IsApplicationThread)       
				{
				FirePropertyChanged(s);
				}
			else       
				{
				Application.DeferredInvoke(new DeferredHandler(FPC), s);
				}
			}  

		public void CheckForEnd()
			{                                                      
			MediaListItem mediaVideoEntry = (MediaListItem)VideoMetaData3[_currentShowingVideoIndex];
			
			// This only acts in full-length mode or for items without a duration (-1). When clips
			// are timed by length, this method never advances.
			if ((_currentChannel.PlayClips == false) || (mediaVideoEntry.SourceItem.Duration == -1))
			{
				// play mode should advance to next unless in manual mode
				try
				{
					// check for end of single video
					if (
						AddInHost.Current.MediaCenterEnvironment.MediaExperience.Transport.PlayState == PlayState.Finished
						)
					{
						// Each of the three transport states counts as the end of the item and
						// moves to the next one. Only the first state that matches is acted on.
						IncrementIndex();
						return;
					}

					if (
						AddInHost.Current.MediaCenterEnvironment.MediaExperience.Transport.PlayRate.Equals(0.0f)
						)
					// check for unmanaged end, for single video AND playlist mode
					{
						IncrementIndex();
					return;
					}

					// playlist mode should end at END                  
					if (
						AddInHost.Current.MediaCenterEnvironment.MediaExperience.Transport.PlayState == PlayState.Undefined
						)
					// check for unmanaged end
					{
						IncrementIndex();
						return;
					}

				}
				catch
				{
				}

			}

			return;
			}	
		}

	public sealed class PciTimelineComparer : IComparer
		{
		public Int32 Compare(object x, object y)
			{
			PreviewChannelItem TL1	=	x as PreviewChannelItem;
			PreviewChannelItem TL2	=	y as PreviewChannelItem;

			int		dayIndex		=	2;
			int		dayIndex2		=   2;
			int		month			=	TL1.TimelineMonth;
			int		month2			=	TL2.TimelineMonth;

			// A month of 0 means the month is unknown. It sorts as January 1 of that year, just
			// ahead of a real January, which sorts as the 2nd. For example, 2005/0 comes before
			// 2005/1.
			if (TL1.TimelineMonth == 0)
				{
				month = 1;
				dayIndex = 1;
				}
            
			if (TL2.TimelineMonth == 0)
				{
				month2 = 1;
				dayIndex2 = 1;
				}

			// The year must be between 1 and 9999, or the DateTime constructor throws.
			DateTime	ItemTime0	=	new DateTime(TL1.TimelineYear , month , dayIndex);
			DateTime	ItemTime1	=	new DateTime(TL2.TimelineYear , month2 , dayIndex2);
			return ItemTime0.CompareTo(ItemTime1);
			}
		}

	public sealed class PciComparer : IComparer
		{
		public Int32 Compare(object x, object y)
			{
			PreviewChannelItem TL1	=	x as PreviewChannelItem;
			PreviewChannelItem TL2	=	y as PreviewChannelItem;
			return TL1.Name.CompareTo(TL2.Name);
			}
		}

	public sealed class MediaComparer : IComparer
		{
		public Int32 Compare(object x, object y)
			{
			MediaMetaData TL1	=	x as MediaMetaData;
			MediaMetaData TL2	=	y as MediaMetaData;
			return TL1.Title.CompareTo(TL2.Title);
			}
		}

	/// <summary>
	/// wrapper for presenting data in selection controls
	/// </summary>
	public class PreviewChannelItem : ClipItem
		{
		// cover image
		private		Image _thumbnail;

		private string _fontStyle = "";

		public PreviewChannelItem()
			{
			}
		
		public string FontStyle
			{
			get
				{
				return _fontStyle;
				}
			set
				{
				_fontStyle = value;
				}
			}

		public Image Thumbnail
			{
			get
				{
				return _thumbnail;
				}
			set
				{
				_thumbnail = value;
				}
			}

		private int	_timelineYear;
		private int	_timelineMonth;

		public int TimelineYear
			{
			get
				{
				return _timelineYear;
				}
			set
				{
				_timelineYear = value;
				}
			}

		public int TimelineMonth
			{
			get
				{
				return _timelineMonth;
				}
			set
				{
				_timelineMonth = value;
				}
			}
		}

	/// <summary>
	/// holds pair and handler will pass pair to method for performing an action.
	/// </summary>
	public class CommandBarItem	 
		{	
		/// <summary>
		/// command bar buttons in display order
		/// </summary>
		public enum CommandNames
			{
			Browse = 0,
			Duration = 1,
			Shuffle = 2,
			Snag = 3,
			Linked = 4,
			End = 5
			}

		private string	_commandName			= "";
		private string	_commandDescription		= "";

		public CommandBarItem(string commandName , string commandDescription) : base()
			{
			_commandName = commandName;
			_commandDescription = commandDescription;
			}

		public string CommandName
			{
			get
				{
				return _commandName;
				}
			set
				{
				_commandName = value;
				}
			}

		public string CommandDescription
			{
			get
				{
				return _commandDescription;
				}
			set
				{
				_commandDescription = value;
				}
			}
		}

	public class FilterBarItem
		{	
		private TileViewType	_filterType;
		private string			_filterName;
		private string			_filterDescription;

		public FilterBarItem(string filterName , string filterDescription , TileViewType filterType) : base()
			{
			_filterName = filterName;
			_filterDescription = filterDescription;
			_filterType = filterType;
			}

		public TileViewType FilterType
			{
			get
				{
				return _filterType;
				}
			set
				{
				_filterType = value;
				}
			}

		public string FilterName
			{
			get
				{
				return _filterName;
				}
			set
				{
				_filterName = value;
				}
			}

		public string FilterDescription
			{
			get
				{
				return _filterDescription;
				}
			set
				{
				_filterDescription = value;
				}
			}
		}
	}
