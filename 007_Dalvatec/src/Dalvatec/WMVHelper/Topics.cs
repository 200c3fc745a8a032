/*
 * Turns the text of media items into topic tags, and groups items by the month they were made. The
 * constructor writes out the noise, key-phrase, wildcard and verb-stem lists. BuildTopics and
 * BuildSingleTopic reload them through Storage before parsing any text, because PhraseBreaker and
 * CheckForNoise read the fields they fill. PhraseBreaker splits one text into key phrases,
 * wildcard pairs, parenthesised groups and single words. FirstPass runs it over an item's
 * description, title and file name. BuildTopics sums those results over all items, drops rare
 * tags, folds variants together, counts matching media and sorts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Dalvatec.ClipShow;


namespace Dalvatec.WMVHelper
{
    /// <summary>
    /// One candidate tag. TopicCount is how many text fields produced it across the items, Keywords
    /// a ';'-joined list of the spellings folded into it, MediaCount the match count from
    /// MediaCount, and ThumbnailSample the ThumbnailUrl of an item that produced it; Topic is
    /// filled only by BuildTopics, with the tag's dictionary key.
    /// </summary>
    public class ClipTopic
    {
        public long TopicCount = 0;
        public long MediaCount = 0;
        public string Keywords = "";
        public string Topic = "";
        public string ThumbnailSample = "";

        public ClipTopic()
        {
        }

        /// <summary>
        /// Leaves Topic empty; FirstPass passes the tag itself as keywords, a count of 1, a
        /// MediaCount of 0 and the item's thumbnail.
        /// </summary>
        public ClipTopic(string keywords, long topicCount, long mediaCount, string thumbnail)
        {
            Keywords = keywords;
            TopicCount = topicCount;
            MediaCount = mediaCount;
            ThumbnailSample = thumbnail;
        }
    }


    public class Topics
    {
        #region Private Fields
        /// <summary>
        /// BuildTopics discards counts equal to this value too, so a tag needs a summed TopicCount
        /// of at least 6 to survive.
        /// </summary>
        private const int TOPIC_THRESHOLD = 5;
        /// <summary>
        /// File names handed to Storage.PersistTagFile and GetTagFile; each of the four lists below
        /// is stored under one of them.
        /// </summary>
        private const string NOISE_WORD_FILE = "clipShow_Noise.xml";
        private const string KEY_PHRASE_FILE = "clipShow_KeyPhrase.xml";
        private const string WILDCARD_PHRASE_FILE = "clipShow_WildcardPhrase.xml";
        private const string CONGUGATE_PHRASE_FILE = "clipShow_Congugate.xml";
        /// <summary>
        /// These are compared in lower case with lowercased words, so capitalised entries such as
        /// the weekday names match too.
        /// </summary>
        private string[] NoiseWords = {
                                        "a",
                                        "an",
                                        "and",
                                        "or",
                                        "neither",
                                        "nor",
                                        "the",
                                        "them",
                                        "we",
                                        "his",
                                        "him",
                                        "her",
                                        "hers",
                                        "us",
                                        "their",
                                        "have",
                                        "has",
                                        "am",
                                        "had",
                                        "is",
                                        "not",
                                        "one",
                                        "two",
                                        "three",
                                        "four",
                                        "five",
                                        "six",
                                        "seven",
                                        "eight",
                                        "nine",
                                        "ten",
                                        "in",
                                        "up",
                                        "down",
                                        "for",
                                        "video",
                                        "movie",
                                        "videos",
                                        "movies",
                                        "with",
                                        "what",
                                        "that",
                                        "which",
                                        "how",
                                        "when",
                                        "why",
                                        "of",
                                        "by",
                                        "take",
                                        "taken",
                                        "make",
                                        "made",
                                        "our",
                                        "you",
                                        "your",
                                        "at",
                                        "on",
                                        "off",
                                        "thru",
                                        "through",
                                        "year",
                                        "part",
                                        "parts",
                                        "day",
                                        "to",
                                        "too",
                                        "from",
                                        "all",
                                        "about",
                                        "go",
                                        "goes",
                                        "more",
                                        "most",
                                        "day",
                                        "date",
                                        "home",
                                        "it",
                                        "its",
                                        "first",
                                        "second",
                                        "third",
                                        "fourth",
                                        "fifth",
                                        "sixth",
                                        "seventh",
                                        "eighth",
                                        "ninth",
                                        "tenth",
                                        "house",
                                        "before",
                                        "after",
                                        "prior",
                                        "between",
                                        "back",
                                        "forward",
                                        "backwards",
                                        "old",
                                        "new",
                                        "having",
                                        "kids",
                                        "use",
                                        "he",
                                        "are",
                                        "as",
                                        "get",
                                        "gets",
                                        "do",
                                        "does",
                                        "did",
                                        "who",
                                        "be",
                                        "try",
                                        "tries",
                                        "into",
                                        "find",
                                        "must",
                                        "bring",
                                        "brought",
                                        "going",
                                        "this",
                                        "will",
                                        "shall",
                                        "should",
                                        "would",
                                        "Monday",
                                        "Tuesday",
                                        "Wednesday",
                                        "Thursday",
                                        "Friday",
                                        "Saturday",
                                        "Sunday",
                                        "together",
                                        "choose",
                                        "chosen",
                                        "choice",
                                        "morning",
                                        "time",
                                        "life",
                                        "dirty",
                                        "those",
                                        "lives",
                                        "she",
                                        "he",
                                        "yours",
                                        "without",
                                        "same",
                                        "give",
                                        "there",
                                        "my",
                                        "ft",
                                        "got",
                                        "so"
                                      };
        //Combine with key words for congugations.
        private string[] Congugations = { "listen", "work", "open", "expect", "meet", "play", "grow", "sing", 
                                          "visit", "build", "present", "ride", "climb", "deliver", 
                                          "rest", "help", "gift", "want", "present" };
        /// <summary>
        /// Matched by case-sensitive substring search on the whole text, which is why several
        /// capitalisations are listed; a match becomes a tag spelled exactly as written here.
        /// PhraseBreaker adds matches with Dictionary.Add, so the list must hold no duplicate
        /// entries.
        /// </summary>
        private string[] KeyPhrases = { "birthday party",
                                        "Birthday Party",
                                        "Birthday party",
                                        "Disney World",
                                        "Christmas Eve",
                                        "Xmas Eve",
                                        "Family Vacation",
                                        "family vacation",
                                        "Family vacation",
                                        "Dance Recital",
                                        "Easter Egg",
                                        "Thanksgiving Day",
                                        "Easter Day",
                                        "Memorial Day"
                                      };

        /// <summary>
        /// Each entry is two words separated by one space, one of them the placeholder X.
        /// PhraseBreaker reads both halves, so an entry without a space throws. The fixed word must
        /// equal a whole space-separated word of the text, case included.
        /// </summary>
        private string[] WildcardPhrases = {
                                              "Uncle X",
                                              "Aunt X",
                                              "Sister X",
                                              "Brother X",
                                              "X kids",
                                              "X Highlights",
                                              "Grandma X",
                                              "Grandpa X",
                                              "X vacation",
                                              "X Vacation",
                                              "Granddad X",
                                              "Grandmother X",
                                              "X Program",
                                              "X trip",
                                              "X Trip",
                                              "X Party",
                                              "X party"
                                          };
        /// <summary>
        /// Phrases to explicitely connect together.
        /// </summary>
        private Dictionary<string, string> RelatedPhrases = new Dictionary<string, string>();
        #endregion


        
        /// <summary>
        /// Class to compare two topics.
        /// </summary>
        public sealed class ClipTopicComparer : IComparer
        {
            /// <summary>
            /// Orders topics by TopicCount from highest to lowest, because it compares the second
            /// argument's count against the first's: counts 9 and 12 give 12.CompareTo(9) = 1, so
            /// 12 sorts ahead of 9. Both arguments are expected to be ClipTopic instances.
            /// </summary>
            public int Compare(object first, object second)
            {
                ClipTopic firstTopic = first as ClipTopic;
                ClipTopic secondTopic = second as ClipTopic;

                return secondTopic.TopicCount.CompareTo(firstTopic.TopicCount);
            }
        }

        #region Constructor
        /// <summary>
        /// Runs on every construction, filling RelatedPhrases and writing the four default lists to
        /// their tag files, which the build methods later read back.
        /// </summary>
        public Topics()
        {
            // BuildTopics folds each key into its value when both appear as tags; keys must be
            // distinct for Dictionary.Add.
            RelatedPhrases.Add("Disney", "Disney World");
            RelatedPhrases.Add("Christmas Eve", "Christmas");
            RelatedPhrases.Add("Birthday", "Birthday Party");

            //write stuff to shadow file for configurability
            Storage localStore = new Storage();
            //Hack to create local storage - should be done only by program editor
            localStore.PersistTagFile(NoiseWords, NOISE_WORD_FILE);
            localStore.PersistTagFile(KeyPhrases, KEY_PHRASE_FILE);
            localStore.PersistTagFile(WildcardPhrases, WILDCARD_PHRASE_FILE);
            localStore.PersistTagFile(Congugations, CONGUGATE_PHRASE_FILE);
        }
        #endregion

        #region Private members
        /// <summary>
        /// Expands each stem into four forms, in the order stem, -ing, -s, -ed, by plain appending.
        /// 'play' gives play, playing, plays, played; 'ride' gives ride, rideing, rides, rided. The
        /// result is four times the input length.
        /// </summary>
        private string[] BuildCongugations(string[] source)
        {
            string[] tempResult = new string[source.Length * 4];
            int i = 0;
            
            foreach(string value in source)
            {
                tempResult[i] = value;
                tempResult[i + 1] =  value + "ing";
                tempResult[i + 2] = value + "s";
                tempResult[i + 3] = value + "ed";

                i = i + 4;
            }
            return tempResult;
        }

        
        /// <summary>
        /// Used to take a single Media Item and build an arbitrary topic (not
        /// storable or presentable.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public string BuildSingleTopic(MediaMetaData item)
        {
            // The lists are reloaded before FirstPass because PhraseBreaker and CheckForNoise read
            // these fields; the current arrays go to GetTagFile as the second argument.
            Storage localStore = new Storage();

            KeyPhrases = localStore.GetTagFile(KEY_PHRASE_FILE, KeyPhrases);
            WildcardPhrases = localStore.GetTagFile(WILDCARD_PHRASE_FILE, WildcardPhrases);
            NoiseWords = localStore.GetTagFile(NOISE_WORD_FILE, NoiseWords);
            // The stems are expanded before use, since CheckForNoise compares words against the
            // full forms, not the stems.
            Congugations = BuildCongugations(localStore.GetTagFile(CONGUGATE_PHRASE_FILE, Congugations));

            Dictionary<string, ClipTopic> firstPass = FirstPass(item);
            StringBuilder localResult = new StringBuilder();

            // Only the tag texts are joined, each followed by ';', so tags 'Zoo' and 'Grand
            // Canyon' give 'Zoo;Grand Canyon;' before the trim below.
            foreach (string topic in firstPass.Keys)
            {
                localResult.AppendFormat("{0};", topic);
            }
            // Drops the final separator; an item that yields no tags returns an empty string.
            if(localResult.Length > 0)
                localResult.Remove(localResult.Length - 1, 1);
            return localResult.ToString();
        }

        /// <summary>
        /// Each of the three sources adds 1 to a tag it produces, however many times PhraseBreaker
        /// counted it there, so one item gives a tag a TopicCount of 1 to 3. Description, Title and
        /// Url must be non-null, since their Length is read.
        /// </summary>
        private Dictionary<string, ClipTopic> FirstPass(MediaMetaData item)
        {
            //key value pair = topic, #of occurrences
            Dictionary<string, ClipTopic> _firstResult = new Dictionary<string, ClipTopic>();

                //use multiple properties in video the jewels of wisdom regarding the tags of the link
                if (item.Description.Length > 0)
                {
                    //returns topic and number of occurrances per tag.
                    Dictionary<string, long> exploded = PhraseBreaker(item.Description, ' ');
                    // Only the keys of PhraseBreaker's result are used; its per-text counts are
                    // ignored.
                    foreach (string topic in exploded.Keys)
                    {
                        if (_firstResult.ContainsKey(topic))
                        {
                            _firstResult[topic].TopicCount++;
                            _firstResult[topic].ThumbnailSample = item.ThumbnailUrl;
                        }
                        else
                        {
                            _firstResult.Add(topic, new ClipTopic(topic, 1, 0, item.ThumbnailUrl));
                        }
                    }
                }
                    
                // The title is scanned on its own, so a tag found in both description and title
                // reaches 2 for this item, while a word repeated within the description alone
                // stays at 1.
                if (item.Title.Length > 0)
                {
                    //returns topic and number of occurrances per tag.
                    Dictionary<string, long> exploded = PhraseBreaker(item.Title, ' ');
                    foreach (string topic in exploded.Keys)
                    {
                        if (_firstResult.ContainsKey(topic))
                        {
                            _firstResult[topic].TopicCount++;
                            _firstResult[topic].ThumbnailSample = item.ThumbnailUrl;
                        }
                        else
                        {
                            _firstResult.Add(topic, new ClipTopic(topic, 1, 0, item.ThumbnailUrl));
                        }
                    }
                }

                //Ignore File directory path for now
                if (item.Url.Length > 0)
                {
                    //returns topic and number of occurrances per tag.
                    Dictionary<string, long> exploded = PhraseBreaker(Path.GetFileNameWithoutExtension(item.Url), ' ');
                    // The text scanned here is the file name without folder or extension, so
                    // C:\Clips\Zoo Trip.wmv is read as 'Zoo Trip'.
                    foreach (string topic in exploded.Keys)
                    {
                        if (_firstResult.ContainsKey(topic))
                        {
                            _firstResult[topic].TopicCount++;
                            _firstResult[topic].ThumbnailSample = item.ThumbnailUrl;
                        }
                        else
                        {
                            _firstResult.Add(topic, new ClipTopic(topic, 1, 0, item.ThumbnailUrl));
                        }
                    }
                }
            // The ClipTopic objects are new for this item; BuildTopics keeps the first one it sees
            // for each tag and adds later counts to it.
            return _firstResult;
        }

        #endregion

        #region Public members
        /// <summary>
        /// Any two items whose CreationDateTime falls in the same month of the same year share one
        /// TimelineMetaData. Within a group, items keep their order in content.MediaItems.
        /// </summary>
        public ArrayList BuildTimeline(ClipShowContent content)
        {
            Dictionary<string, TimelineMetaData> timelineItems = new Dictionary<string, TimelineMetaData>();
            //Sort by date
            foreach (MediaMetaData item in content.MediaItems)
            {
                // Year and month are joined unpadded with ':', so months 3 and 12 of one year give
                // keys ending ':3' and ':12'; the key only groups items and is never parsed or
                // sorted.
                string yearMonth = string.Format("{0}:{1}", item.CreationDateTime.Year, item.CreationDateTime.Month);
                if(!timelineItems.ContainsKey(yearMonth))
                {
                    TimelineMetaData localItem = new TimelineMetaData();
                    
                    localItem.MediaMonth = item.CreationDateTime.Month;
                    localItem.MediaYear  = item.CreationDateTime.Year;
                    localItem.TimelineMediaItems.Add(item);
                    timelineItems.Add(yearMonth, localItem);
                }
                else
                {
                    timelineItems[yearMonth].TimelineMediaItems.Add(item);
                }
            }

            ArrayList localTL = new ArrayList();

            // Groups are returned in the dictionary's enumeration order of their keys; no date
            // sort is applied here.
            foreach (string key in timelineItems.Keys)
            {
                localTL.Add(timelineItems[key]);
            }

            return localTL;
        }

        /// <summary>
        /// The stages must stay in this order: reload the lists, sum the first passes, mark rare
        /// tags and case variants, fold related phrases, remove everything marked, then count media
        /// and sort. Marking and removing are separate because removing keys while enumerating a
        /// Dictionary throws InvalidOperationException.
        /// </summary>
        public ArrayList BuildTopics(ClipShowContent content)
        {
            Storage localStorage = new Storage();
            // Reloaded before any first pass, for the same reason as in BuildSingleTopic.
            KeyPhrases = localStorage.GetTagFile(KEY_PHRASE_FILE, KeyPhrases);
            WildcardPhrases = localStorage.GetTagFile(WILDCARD_PHRASE_FILE, WildcardPhrases);
            NoiseWords = localStorage.GetTagFile(NOISE_WORD_FILE, NoiseWords);
            Congugations = BuildCongugations(localStorage.GetTagFile(CONGUGATE_PHRASE_FILE, Congugations));

            //key value pair = topic, #of occurrences
            Dictionary<string, ClipTopic> masterResult = new Dictionary<string, ClipTopic>();
            
            // When several items produce a tag, the ClipTopic from the first such item is kept, so
            // its ThumbnailSample comes from that item, and later items only add their counts;
            // counts 3, 2 and 1 from three items sum to 6.
            foreach (MediaMetaData item in content.MediaItems)
            {
                Dictionary<string, ClipTopic> firstPass = FirstPass(item);
                //need this to accumulate first pass results.
                foreach (string key in firstPass.Keys)
                {
                    if (!masterResult.ContainsKey(key))
                    {
                        masterResult.Add(key, firstPass[key]);
                    }
                    else
                    {
                        // Each later item adds its own first-pass count, as the first item did.
                        masterResult[key].TopicCount += firstPass[key].TopicCount;
                    }
                }
            }

            //Purge it of bad topics
            ArrayList discardItem = new ArrayList();

            // A tag is marked when its summed count is 5 or less: 6 survives and 5 is removed.
            foreach (string tag in masterResult.Keys)
            {
                if (masterResult[tag].TopicCount <= TOPIC_THRESHOLD)
                {
                    discardItem.Add(tag);
                }
                else
                {
                    ClipTopic firstItem, secondItem;
                    // Case merge: a tag that passed the threshold absorbs its all-lowercase
                    // spelling when both are keys. For Beach 8 and beach 3, visiting 'Beach' makes
                    // Beach 11 with Keywords 'Beach;beach' and marks 'beach', which had already
                    // been marked as rare. A lowercase entry is only absorbed into a spelling that
                    // passed the threshold itself.
                    bool keyExists = masterResult.TryGetValue(tag.ToLower(), out firstItem);
                    if (keyExists)
                    {
                        // For an all-lowercase tag, this lookup finds the same object as
                        // firstItem, and the equal Keywords make it a no-op.
                        bool otherKeyexists = masterResult.TryGetValue(tag, out secondItem);
                        if (otherKeyexists && !secondItem.Keywords.Equals(firstItem.Keywords))
                        {
                            secondItem.TopicCount = secondItem.TopicCount + firstItem.TopicCount;
                            secondItem.Keywords = secondItem.Keywords + ";" + firstItem.Keywords;
                            firstItem.Keywords = secondItem.Keywords;
                            // A key marked twice causes no error, since Dictionary.Remove returns
                            // false for a key already gone.
                            discardItem.Add(tag.ToLower());
                        }
                    }
                }
            }

            //If we have two or more distinctly linked phrases in the first
            //pass, but one is a keyphrase threshold violator, consolidate - e.g. disney world
            //If a clipTopic causes another clipTopic key lookup to exist, consolidate and add new item
            foreach (string related in RelatedPhrases.Keys)
            {
                ClipTopic discarded;
                // Runs after the threshold pass but before removal, so a related key marked as
                // rare is still folded in. Disney 3 and Disney World 7 leave Disney World at 10
                // with Keywords 'Disney World;Disney'. Nothing happens unless both the key and its
                // target are tags, and a target that was itself marked is still removed, whatever
                // count it gains.
                bool first = masterResult.TryGetValue(related, out discarded);
                string realtedAs = RelatedPhrases[related];
                if (first && masterResult.ContainsKey(realtedAs))
                {
                    masterResult[realtedAs].TopicCount += discarded.TopicCount;
                    masterResult[realtedAs].Keywords += ";" + related;
                    discardItem.Add(related);
                }
            }
            //Remove the rejects
            foreach (string reject in discardItem)
            {
                // All marked keys are removed here in one pass, after every enumeration of
                // masterResult is over.
                masterResult.Remove(reject);
            }
            //Build list of topics and return
            ArrayList masterTopic = new ArrayList();
            foreach (string tag in masterResult.Keys)
            {
                // This new ClipTopic is replaced by the stored object two lines down; the stored
                // object is the one that receives Topic and goes into the list.
                ClipTopic localTopic = new ClipTopic();
                // Counted from the final Keywords, after every merge, so absorbed spellings are
                // searched too.
                masterResult[tag].MediaCount = MediaCount(content, masterResult[tag].Keywords);
                masterResult.TryGetValue(tag, out localTopic);
                localTopic.Topic = tag;
                masterTopic.Add(localTopic);
            }
            //Sort the list
            IComparer comparer = new ClipTopicComparer();
            // ArrayList.Sort is not stable, so topics with equal TopicCount come out in no fixed
            // order.
            masterTopic.Sort(comparer);
            return masterTopic;
        }
        #endregion

        #region Misc private members
        /// <summary>
        /// Counts matches, not distinct items: for each ';'-separated keyword, every item whose
        /// description, title or file name contains it as a case-sensitive substring adds one. With
        /// Keywords 'Beach;beach', an item titled 'Beach day' and described as 'beach walk' adds 2.
        /// A keyword also matches inside longer words, as 'Art' does in 'Party'.
        /// </summary>
        private long MediaCount(ClipShowContent source, string keywords)
        {
            string[] keywordList = keywords.Split(';');
            long localCount = 0;

            foreach(string keyword in keywordList)
            {
                foreach(MediaMetaData item in source.MediaItems)
                {
                    if (item.Description.Contains(keyword) || item.Title.Contains(keyword) ||
                        Path.GetFileNameWithoutExtension(item.Url).Contains(keyword))
                    {
                        localCount++;
                    }
                }
            }

            return localCount;
        }

        /// <summary>
        /// A scrubbed word is dropped if any of three tests matches: a case-insensitive match
        /// against NoiseWords, the lowercased word against the expanded conjugations, then the
        /// ordinal test below.
        /// </summary>
        private bool CheckForNoise(string source)
        {
            bool found = false;

            foreach (string tag in NoiseWords)
            {
                if (source.ToLower().Equals(tag.ToLower()))
                {
                    found = true;
                    break;
                }
            }

            if (found)
                return found;
            else
            {
                foreach (string version in Congugations)
                {
                    // Only the word is lowercased here, so a conjugation entry containing capitals
                    // never matches.
                    if (source.ToLower().Equals(version))
                    {
                        found = true;
                        break;
                    }
                }
            }

            if (found)
                return found;
            else
            {
                // Ordinal test: a word ending in rd, st, nd or th is noise when the character
                // three from the end is a digit. '3rd' and '21st' are dropped, while 'width' fails
                // the parse on 'd' and is kept. A two-letter word such as 'st' makes Substring
                // throw, and the catch turns that into false.
                if (source.ToLower().EndsWith("rd") || source.ToLower().EndsWith("st") || source.ToLower().EndsWith("nd") ||
                        source.ToLower().EndsWith("th"))
                {
                    try
                    {
                        // Convert.ToInt32 of a single digit gives 0 to 9, so the test passes
                        // whenever the parse succeeds.
                        if (Convert.ToInt32(source.Substring(source.Length-3, 1)) >= 0)
                        {
                            found = true;
                        }
                    }
                    catch
                    {
                        found = false;
                    }
                }
            }

            return found;

        }

        /// <summary>
        /// Strips at most a possessive 's and one trailing punctuation mark, never a leading one:
        /// "Joe's" becomes "Joe", "beach," becomes "beach" and "(Zoo)" becomes "(Zoo". Both tests
        /// read the original word, so "Joe's." loses only the period.
        /// </summary>
        private string Scrubber(string source)
        {
            string returnValue = source;

            if (source.EndsWith("'s"))
            {
                returnValue = source.Substring(0, source.Length - 2);
            }
            if (source.EndsWith(".") || source.EndsWith(")") || source.EndsWith(";") || source.EndsWith("?") || source.EndsWith("'") ||
                source.EndsWith(","))
            {
                returnValue = source.Substring(0, source.Length - 1);
            }

            return returnValue;
        }

        /// <summary>
        /// Works in three stages: key phrases, wildcard pairs, then the remaining words split on
        /// delimeter, where parenthesised groups are joined into one tag and other words are
        /// filtered. Matched phrases are cut from remainder so their words are not counted again as
        /// single words, but the first two stages search the full source.
        /// </summary>
        private Dictionary<string, long> PhraseBreaker(string source, char delimeter)
        {
            Dictionary<string, long> localResult = new Dictionary<string, long>();

            string remainder = source;

            //check for keyphrase variations
            foreach (string phrase in KeyPhrases)
            {
                // Substring and case-sensitive, so 'Disney World' also matches inside 'Disney
                // Worldwide', leaving 'wide' in the remainder.
                if (source.Contains(phrase))
                {
                    localResult.Add(phrase, 1);
                    // Each replace works on the remainder, so every matched phrase is removed.
                    remainder = remainder.Replace(phrase, "");
                }
            }

            //now for wild card matches.
            foreach (string phrase in WildcardPhrases)
            {
                // Which side holds X decides whether the pair takes the word before or the word
                // after the fixed word.
                string[] parsedPhrase = phrase.Split(' ');
                
                //look for integrals
                if (parsedPhrase[0].Equals("X") && source.Contains(parsedPhrase[1]))
                {
                    // The source is split on spaces whatever delimeter is, and only the first
                    // whole-word match is used. 'Soccer kids at the park' with 'X kids' yields
                    // 'Soccer kids' and cuts that text from remainder. A word followed by
                    // punctuation, such as 'kids,', passes Contains but does not match here.
                    string[] localSource = source.Split(' ');
                    // Starts at 1 so a previous word always exists.
                    for (int i = 1; i < localSource.Length; i++)
                    {
                        if (localSource[i].Equals(parsedPhrase[1]))
                        {
                            string additional = string.Format("{0} {1}", Scrubber(localSource[i-1]), Scrubber(localSource[i]));
                            // A wildcard can find text a key phrase already took: 'Family
                            // Vacation' found again through 'X Vacation' raises that key's count
                            // to 2 rather than adding a new key.
                            if (localResult.ContainsKey(additional))
                            {
                                localResult[additional] = localResult[additional] + 1;
                            }
                            else
                            {
                                localResult.Add(additional, 1);
                            }
                            remainder = remainder.Replace(string.Format("{0} {1}", localSource[i-1], localSource[i]), "");
                            break;
                        }
                    }
                }
                if (parsedPhrase[1].Equals("X") && source.Contains(parsedPhrase[0]))
                {
                    string[] localSource = source.Split(' ');
                    // Stops one short of the end so a following word always exists; 'Uncle Sam's
                    // boat' with 'Uncle X' gives the tag 'Uncle Sam', because Scrubber takes off
                    // the 's.
                    for (int i = 0; i < localSource.Length - 1; i++)
                    {
                        if (localSource[i].Equals(parsedPhrase[0]))
                        {
                            string additional = string.Format("{0} {1}", Scrubber(localSource[i]), Scrubber(localSource[i+1]));
                            if (localResult.ContainsKey(additional))
                            {
                                localResult[additional] = localResult[additional] + 1;
                            }
                            else
                            {
                                localResult.Add(additional, 1);
                            }
                            // The raw, unscrubbed pair is cut, so 'Uncle Sam's' leaves the
                            // remainder even though the tag is 'Uncle Sam'.
                            remainder = remainder.Replace(string.Format("{0} {1}", localSource[i], localSource[i + 1]), "");
                            break;
                        }
                    }
                }

            }


          
            // Cut phrases leave double spaces, so the split can yield empty strings. These fail
            // Convert.ToInt32 with FormatException and are skipped by the length test, unless a
            // group is open.
            string[] words = remainder.Split(delimeter);
            string compoundPhrase = "";
            foreach (string remain in words)
            {
                // The raw word stays in remain because the ')' tests below need the parenthesis
                // that Scrubber removes.
                string phrase = Scrubber(remain);
                //Noise filter
                if (!CheckForNoise(phrase))
                {
                    //Filter integers like 8 - but allow 8 minutes
                    try
                    {
                        // The parse is only a test: a plain number such as '8' or '-3' parses and
                        // is dropped, and every word that is kept is added in the FormatException
                        // branch.
                        int result = Convert.ToInt32(phrase);
                    }
                    catch (OverflowException)
                    {
                        //An integer too long for Int32 is dropped too
                    }
                    catch (FormatException)
                    {
                        //In form format exception
                        //Check for Right parens to complete (Scrubber has already taken it off phrase)
                        if (remain.EndsWith(")") || phrase.EndsWith(")"))
                        {
                            // Closes a group: the word, without its ')', is appended, and the
                            // result is trimmed of spaces and a leading '('. The '(' trim covers a
                            // one-word group, where '(Zoo)' scrubs to '(Zoo' and ends as 'Zoo'.
                            // 'Trip (Grand Canyon)' gives 'Trip' and 'Grand Canyon'.
                            compoundPhrase = (compoundPhrase + " " + phrase.TrimEnd(')')).Trim().TrimStart('(');
                            if (localResult.ContainsKey(compoundPhrase))
                            {
                                localResult[compoundPhrase] = localResult[compoundPhrase] + 1;
                            }
                            else
                            {
                                localResult.Add(compoundPhrase, 1);
                            }
                            // The group is done; the words after it are examined on their own.
                            compoundPhrase = "";
                            continue;
                        }
                        // Inside an open group, words are collected rather than counted alone;
                        // noise words and numbers never reach here, so '(Trip to Zoo)' becomes
                        // 'Trip Zoo'.
                        if (compoundPhrase.Length > 0)
                        {
                            compoundPhrase = compoundPhrase + " " + phrase;
                            continue;
                        }
                        else
                        {
                            // An opening '(' starts a group with the rest of the word; a group
                            // that never closes is not added, and every word after it is absorbed
                            // into it.
                            if (phrase.StartsWith("("))
                            {
                                compoundPhrase = phrase.Substring(1, phrase.Length - 1);
                                continue;
                            }
                            // Single-character words never become tags.
                            if (phrase.Length > 1)
                            {
                                if (localResult.ContainsKey(phrase))
                                {
                                    localResult[phrase] = localResult[phrase] + 1;
                                }
                                else
                                {
                                    localResult.Add(phrase, 1);
                                }
                            }
                        }
                    }
                }
                // A number or noise word that ends a group is dropped like any other, and still
                // closes the group.
                if (compoundPhrase.Length > 0 && remain.EndsWith(")"))
                {
                    // With '(Trip 2009)', '2009' parses and is dropped, then this block adds the
                    // group as 'Trip'.
                    if (localResult.ContainsKey(compoundPhrase))
                    {
                        localResult[compoundPhrase] = localResult[compoundPhrase] + 1;
                    }
                    else
                    {
                        localResult.Add(compoundPhrase, 1);
                    }
                    compoundPhrase = "";
                }
            }
            // Keys are the tags; the values count repeats within this one text, which FirstPass
            // ignores.
            return localResult;
        }

        #endregion
    }


}
