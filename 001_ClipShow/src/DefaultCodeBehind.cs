/*
 * Builds the start page of the add-in: a command bar and the list of media libraries, and turns
 * the tile the user picks into a MainCodeBehind that is already playing. A library tile is routed
 * by its library name to a saved playlist, to snagged moments or to a keyword filter.
 * BuildMediaTags instead replaces the tiles with a tag cloud merged across libraries, and a tile
 * from that cloud is opened by ResultPageWithChannelFromTag. The tag counts of every library
 * except "my playlists" drive both the Tags command and the size of each tag.
 */
using System;
using System.Collections;
using System.Text;
using Dalvatec.ClipShow;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;

namespace ClipShow {
    public class DefaultCodeBehind : CoreUICodeBehind {
        /// <summary>
        /// Computed once in the constructor from the stored library count; CheckForLibraries
        /// returns this cached value, so libraries stored later are not reflected by this instance.
        /// </summary>
        private bool _haveLibraries;

        public DefaultCodeBehind() {
            Storage _storage = new Storage();
            _haveLibraries = (_storage.GetMediaLibraryCount() > 0);
            // BuildCommandBar runs second; its Tags check iterates MediaLibraries.Options.
            BuildLibraryOptions(true, true);
            BuildCommandBar();
        }
		private void BuildCommandBar() {
            ArrayListDataSet cmdBar = new ArrayListDataSet();
            cmdBar.Add(new CommandBarItem("All", "shuffle media in all playlists and start a clip show"));
            cmdBar.Add(new CommandBarItem("Select","select an available playlist or clip collection"));
            cmdBar.Add(new CommandBarItem("Custom","create a custom clip reel from current playlists"));
			// The Tags command appears only when some library other than "my playlists" has a
			// non-"ALL" keyword item with a positive count.
			if (TagsExist) cmdBar.Add(new CommandBarItem("Tags","view media tags"));
            cmdBar.Add(new CommandBarItem("About", "about clipShow"));
            AddCommandBarItems(cmdBar);
        }

        /// <summary>
        /// Every access builds a new MainCodeBehind and starts playback, so reading this property
        /// has side effects. Where the selection comes from depends on the library name: "my playlists"
        /// loads a saved collection by URI, "my snags" plays bookmarked moments, and any other name
        /// filters the library by the tile's keywords.
        /// </summary>
        public MainCodeBehind ResultPageWithChannel {
            get {
                //build the topic object from the selected tile
                ClipItem ch = (ClipItem) MediaLibraryItems.Options[CurrentTileIndex];
                ClipShowContent source = (ClipShowContent)MediaLibraries.Options[CurrentToplineIndex];

                MainCodeBehind codeBehind = new MainCodeBehind();
                // string.Equals is an ordinal, case-sensitive comparison, so the library names
                // must match exactly.
                if (source.ContentSourceName.Equals("my playlists")) {
                    Storage _storage = new Storage();
                    ClipCollection cc = _storage.GetClipCollection(ch.MediaChannelUri);
                    // Only the first item's media is used, so the stored collection must hold at
                    // least one item.
                    ClipItem item = (ClipItem)cc.Items[0];
                    // The playlist's clips go into a library of their own, not the shared
                    // "my playlists" entry of MediaLibraries.
                    source = new ClipShowContent();
                    source.MediaItems.AddRange(item.MediaItems);
                    codeBehind.VideoMetaData.Options = codeBehind.BuildChannel(ch.Keywords, source);
                    ArrayListDataSet temp = new ArrayListDataSet();
                    temp.Add(cc);
                    codeBehind.ToplineChoices.Options = temp;
                    codeBehind.CurrentChannel = cc;
                    // Playback is requested while the property is being read, before the caller
                    // receives the page.
                    codeBehind.PlayMedia.Invoke();
                } else if (source.ContentSourceName.Equals("my snags")) {
                    ClipCollection cc = new ClipCollection();
                    cc.ClipLength = AppSettings.DefaultClipLength;
                    cc.Name = ch.Name;
                    cc.Items.Add(ch);
                    // "All snags" is matched by tile name; every other snag tile carries the
                    // snagged file's metadata as its first media item.
                    if (ch.Name.Equals("All snags"))
                        //override display - media collections populated above from metadata
                        codeBehind.VideoMetaData.Options = codeBehind.BuildChannelAllSnags();
                    else {
                        MediaMetaData mmd = (MediaMetaData) ch.MediaItems[0];
                        //build shuffle coords from snags list
                        codeBehind.VideoMetaData.Options = codeBehind.BuildChannelFromSnags(mmd);
                    }
                    ArrayListDataSet temp = new ArrayListDataSet();
                    temp.Add(cc);
                    codeBehind.ToplineChoices.Options = temp;
                    codeBehind.CurrentChannel = cc;
                    codeBehind.PlayMedia.Invoke();
                } else {
                    try {
                        ClipCollection cc = new ClipCollection();
                        cc.ClipLength = AppSettings.DefaultClipLength;
                        cc.Name = ch.Name;
                        cc.Items.Add(ch);
                        codeBehind.VideoMetaData.Options = codeBehind.BuildChannel(ch.Keywords, source);
                        codeBehind.CurrentChannel = cc;
                        if (ch.Keywords.Equals("ALL")) {
                            //Select entire media library to build MetaData collection, display all tags
                            ArrayListDataSet alds = new ArrayListDataSet();
                            // The topline then lists every tile of the current library, the "ALL"
                            // tile included.
                            foreach (ClipItem i in MediaLibraryItems.Options) {
                                alds.Add(i);
                            }
                            codeBehind.ToplineChoices.Options = alds;
                        } else {
                            //Select by topic, build tags off topic selection
                            ArrayListDataSet ds = new ArrayListDataSet();
                            ds.Add(cc);
                            codeBehind.ToplineChoices.Options = ds;
                        }
                        codeBehind.PlayMedia.Invoke();
                    } catch (SystemException ex) {
                        // Only SystemException is caught; after the dialog the partly set-up page
                        // is still returned.
                        ShowDialog("clipShow exception", ex.Message, true);
                    }
                }
                return codeBehind;
            }
        }

        public bool CheckForLibraries {
            get { return _haveLibraries; }
        }

        /// <summary>
        /// Display dialog and auto close app
        /// </summary>
        public void ShutDown() {
            AddInHost.Current.MediaCenterEnvironment.Dialog("You must first use the clipShow playlist creator to create a playlist.",
                                   "Missing playlist", DialogButtons.Ok, 30000, true);
            AddInHost.Current.ApplicationContext.CloseApplication();
        }

        public bool TagsExist {
            get {
                long totalItems = 0;
				// Sums the counts of every non-"ALL" keyword item over all libraries except "my
				// playlists". For example, tag counts 0 and 3 give 3, so the property is true;
				// all-zero counts or no tags give false.
				foreach(ClipShowContent cl in MediaLibraries.Options) {
					if(!cl.ContentSourceName.Equals("my playlists")) {
					foreach (ClipItem i in cl.KeywordItems) {
						if (!i.Keywords.Equals("ALL")) {
							totalItems += i.Count;
						}
					}
					}
				}
                return totalItems > 0;
            }
        }

        /// <summary>
        /// Displays big tag cloud. Overrides the default naviagatable options
        /// </summary>
        public void BuildMediaTags() {
            ArrayListDataSet tagTiles = new ArrayListDataSet();
            // Starts at 1, so the divisor in DetermineTagSize is never zero, and then adds each
            // library's "ALL" count. For example, libraries of 40 and 60 media give 101.
            long maxItems = 1;
            //get total item count for sizing keywords
			foreach(ClipShowContent cl in MediaLibraries.Options) {
					if(!cl.ContentSourceName.Equals("my playlists")){
						foreach (ClipItem i in cl.KeywordItems) {
							if (i.Keywords.Equals("ALL")) {
								maxItems += i.Count;
							}
						}
					}
				}
			//Loop through library options and combine tags.
			foreach (ClipShowContent ci in MediaLibraries.Options) {
				if(!ci.ContentSourceName.Equals("my playlists")){
				foreach (ClipItem i in ci.KeywordItems) {
					if (!i.Keywords.Equals("ALL")) {
						// Tags are merged by exact keyword text across libraries. A repeat adds
						// its count to the existing tile and re-sizes it, while the name and
						// thumbnail come from the first library that had the tag.
						bool isDupe = false;
						foreach (PreviewChannelItem pci in tagTiles) {
							if (pci.Keywords.Equals(i.Keywords)) {
								pci.Count += i.Count;
								pci.FontStyle = DetermineTagSize(pci, maxItems);
								isDupe = true;
								break;
							}
						}
						if (!isDupe) {	
						PreviewChannelItem pci = new PreviewChannelItem();
						pci.Count = i.Count;
						pci.Keywords = i.Keywords;
						pci.Thumbnail = new Image(BuildImagePath(i.ThumbnailUrl));
						pci.Name = i.Name;
						pci.FontStyle = DetermineTagSize(pci, maxItems);
							tagTiles.Add(pci);
						}
					}
				}
			  }
			}
			// With no tags, the existing library tiles are left in place.
			if (tagTiles.Count > 0) {
                IComparer comparer = new PciComparer();
                tagTiles.Sort(comparer);
				MediaLibraryItems.Options = tagTiles;
			}
		}
		
		/// <summary>
		/// Adds pci's count to the first entry with the same keywords and reports whether one was
		/// found; without a match, source is unchanged.
		/// </summary>
		private bool CheckForDuplicate(ArrayListDataSet source, PreviewChannelItem pci) {
			bool foundDupe = false;
			foreach(PreviewChannelItem i in source) {
				if (i.Keywords.Equals(pci.Keywords)) {
					i.Count += pci.Count;
					foundDupe=true;
					break;
				}
			}
			return foundDupe;
		}

        /// <summary>
        /// Maps a tag's share of maxItems to a font style name. With maxItems 101, a count of 45
        /// gives 0.446, "Large2"; 30 gives 0.297, "Medium2"; 10 gives 0.099, "Small". A share of
        /// exactly 0.4 falls to "Large", since each band includes its upper bound.
        /// </summary>
        internal string DetermineTagSize(PreviewChannelItem pci, long maxItems) {
            double pct = Convert.ToDouble(pci.Count)/Convert.ToDouble(maxItems);
            if (pct > 0.4) return "Large2";
            else if (pct <= 0.4 && pct > 0.3) return "Large";
            else if (pct <= 0.3 && pct > 0.2) return "Medium2";
            else if (pct <= 0.2 && pct > 0.1) return "Medium";
            else return "Small";
        }

        public MainCodeBehind ResultPageWithChannelFromTag {
            get {
                // The selected tile must be a tag tile, so this property relies on BuildMediaTags
                // having replaced MediaLibraryItems.Options.
                PreviewChannelItem ch = (PreviewChannelItem)MediaLibraryItems.Options[CurrentTileIndex];
                ClipCollection cc = new ClipCollection();
                // Tag shows use the Long clip length rather than the AppSettings.DefaultClipLength
                // used for library tiles.
                cc.ClipLength = MediaClipLengths.Long;
                cc.Name = ch.Name;
                cc.Items.Add(ch);
                MainCodeBehind codeBehind = new MainCodeBehind();
                // BuildChannelFromAll receives the whole MediaLibraries choice, not one library.
                codeBehind.VideoMetaData.Options = codeBehind.BuildChannelFromAll(ch.Keywords,MediaLibraries);
                codeBehind.CurrentChannel = cc;
                ArrayListDataSet temp = new ArrayListDataSet();
                temp.Add(cc);
                codeBehind.ToplineChoices.Options = temp;
                codeBehind.PlayMedia.Invoke();
                return codeBehind;
            }
        }
        public ChannelBuilderCodeBehind ResultPageForChannelBuilder {
            get {
                return new ChannelBuilderCodeBehind();
            }
        }

        public string AboutText {
            get {
                StringBuilder aboutText = new StringBuilder();
                aboutText.AppendFormat("clipShow version 1.0.0706 (Beta 2)\n");
                return aboutText.ToString();
            }
        }
    }
}
