/*
 * Derives semicolon-separated topic keywords for a media clip from its description, title and file
 * name. It uses word lists kept as tag files through StorageEngine. The constructor writes the
 * built-in noise, key phrase, wildcard and verb lists to their files, and BuildSingleTopic reads
 * them back before handling each non-group clip. FirstPass sends each text through PhraseBreaker,
 * which first takes out known key phrases and name-bearing wildcard phrases, then splits the rest
 * into words, drops noise words, verb forms, ordinals and numbers, and joins parenthesised groups
 * into one keyword. ClipTopic holds a keyword with its counts and a sample thumbnail, and
 * ClipTopicComparer orders such records by count, highest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;

using ClipShow2.MediaTypes;
using ClipShow2.Storage;

namespace ClipShow2.LibraryManager
{
    /// <summary>
    /// Record for one keyword. FirstPass fills Keywords with the keyword, TopicCount with how many
    /// of a clip's text sources produced it, MediaCount with 0 and ThumbnailSample with the clip's
    /// thumbnail URL. Neither constructor sets Topic.
    /// </summary>
    public class ClipTopic
    {
        public ClipTopic()
        { 
        }

        public ClipTopic(string keywords, long topicCount, long mediaCount, string thumbnail)
        {
            this.Keywords = keywords;
            this.TopicCount = topicCount;
            this.MediaCount = mediaCount;
            this.ThumbnailSample = thumbnail;
        }

        public string Keywords = "";
        public long TopicCount = 0L;
        public long MediaCount = 0L;
        public string Topic = "";
        public string ThumbnailSample = "";
    }

    public class Topics
    {
        private const int TOPIC_THRESHOLD = 5;
        /// <summary>
        /// File names under which each word list is written and read back through StorageEngine;
        /// the constructor and BuildSingleTopic must use the same name for each list.
        /// </summary>
        private const string NOISE_WORD_FILE = "clipShow_Noise.xml";
        private const string KEY_PHRASE_FILE = "clipShow_KeyPhrase.xml";
        private const string WILDCARD_PHRASE_FILE = "clipShow_WildcardPhrase.xml";
        private const string CONGUGATE_PHRASE_FILE = "clipShow_Congugate.xml";
        /// <summary>
        /// CheckForNoise lower-cases both sides, so capitalised entries like "Monday" also match
        /// "monday". Repeated entries such as "day" and "he" only cost an extra comparison.
        /// </summary>
        private string[] NoiseWords = { "a", "an", "and", "or", "neither", "nor", "the", "them", "we", "his", "him", "her", "hers", "us",
                                 "their", "have", "has", "am", "had", "is", "not", "one", "two", "three", "four", "five", "six", "seven",
                                 "eight", "nine", "ten", "in", "up", "down", "for", "video", "movie", "videos", "movies", "with", "what", "that",
                                 "which", "how", "when", "why", "of", "by", "take", "taken", "make", "made", "our", "you", "your", "at", "on", 
                                 "off", "thru", "through", "year", "part", "parts", "day", "to", "too", "from", "all", "about", "go", "goes",
                                 "more", "most", "day", "date", "home", "it", "its", "first", "second", "third", "fourth", "fifth", "sixth", "seventh",
                                 "eighth", "ninth", "tenth", "house", "before", "after", "prior", "between", "back", "forward", "backwards", "old",
                                 "new", "having", "kids", "use", "he", "are", "as", "get", "gets", "do", "does", "did", "who", "be", "try", "tries",
                                 "into", "find", "must", "bring", "brought", "going", "this", "will", "shall", "should", "would", "Monday", "Tuesday",
                                 "Wednesday", "Thursday", "Friday", "Saturday", "Sunday", "together", "choose", "chosen", "choice", "morning", "time",
                                 "life","dirty", "those", "lives", "she", "he", "yours", "without", "same", "give", "there", "my", "ft", "got", "so"};

        /// <summary>
        /// Verb stems, which are not matched as listed: BuildSingleTopic expands each one into four
        /// forms before CheckForNoise compares against them. Only the source side is lower-cased
        /// there, so a stem must be lower case to ever match.
        /// </summary>
        private string[] Congugations = {"listen", "work", "open", "expect", "meet", "play", "grow", "sing", "visit", "build",
                                     "present", "ride", "climb", "deliver", "rest", "help", "gift", "want", "present" };

        // single phrase that normally describes an event
        private string[] KeyPhrases = {"birthday party", "Birthday Party", "Birthday party", 
                                   "Disney World", "Disney Land", "Christmas Eve", "Xmas Eve", "Family Vacation",
                                   "family vacation", "Family vacation", "Dance Recital", "Easter Egg", "Thanksgiving Day",
                                   "Easter Day", "Memorial Day" };

        // contains an embedded x where x is actually a person's name
        private string[] WildcardPhrases = {"Uncle X", "Aunt X", "Sister X", "Brother X", "X kids", "X Highlights", "Grandma X",
                                        "Grandpa X", "X vacation", "X Vacation", "Granddad X", "Grandmother X", "X Program",
                                        "X trip", "X Trip", "X Party", "X party" };

        /// <summary>
        /// Maps a phrase to a related, broader or fuller one. Dictionary.Add throws on a repeated
        /// key, so each key may be added only once.
        /// </summary>
        private Dictionary<string, string> RelatedPhrases = new Dictionary<string, string>();

        /// <summary>
        /// Writes each built-in list to its tag file every time a Topics is created;
        /// BuildSingleTopic later reads the same file names back.
        /// </summary>
        public Topics()
        {
            RelatedPhrases.Add("Disney", "Disney World");
            RelatedPhrases.Add("Christmas Eve", "Christmas");
            RelatedPhrases.Add("Birthday", "Birthday Party");

            // persist files
            StorageEngine.PersistTagFile(NoiseWords, NOISE_WORD_FILE);
            StorageEngine.PersistTagFile(KeyPhrases, KEY_PHRASE_FILE);
            StorageEngine.PersistTagFile(WildcardPhrases, WILDCARD_PHRASE_FILE);
            StorageEngine.PersistTagFile(Congugations, CONGUGATE_PHRASE_FILE);
        }

        /// <summary>
        /// Expands each stem into four consecutive slots: the stem, then stem+"ing", stem+"s" and
        /// stem+"ed", so the result is four times as long. "play" gives play, playing, plays,
        /// played; the suffixes are appended literally, with no spelling rules.
        /// </summary>
        private string[] BuildConjugations(string[] source)
        {
            string[] Conjugations = new string[source.Length * 4];
            int i = 0;

            foreach (string word in source)
            {
                Conjugations[i] = word;
                Conjugations[i + 1] = String.Format("{0}ing", word);
                Conjugations[i + 2] = String.Format("{0}s", word);                
                Conjugations[i + 3] = String.Format("{0}ed", word);
                i += 4;
            }

            return Conjugations;
        }

        /// <summary>
        /// Returns the clip's keywords joined by ';' with no trailing separator, or an empty string
        /// when none are found. For a clip titled "Hawaii trip" with an empty description and URL,
        /// the wildcard "X trip" yields the single keyword "Hawaii trip".
        /// </summary>
        public string BuildSingleTopic(ClipShowMetadata item)
        {
            StringBuilder returnString = new StringBuilder();

            // A group's description carries its display text, so a group's words are its clips'
            // own, each once.
            if (item.IsGroupItem)
            {
                // Keeps each word's first appearance in order, compares case-sensitively and skips
                // empty strings. Empty strings come from a member with no keywords, since
                // splitting "" gives one empty entry. Members "Hawaii;Beach" and "Beach;Surf" give
                // "Hawaii;Beach;Surf".
                List<string> words = new List<string>();
                foreach (ClipShowMetadata clip in item.GroupItems)
                {
                    foreach (string word in BuildSingleTopic(clip).Split(';'))
                    {
                        if (word.Length > 0 && !words.Contains(word))
                        {
                            words.Add(word);
                        }
                    }
                }
                return String.Join(";", words.ToArray());
            }

            // Reloads every list before FirstPass runs, because PhraseBreaker and CheckForNoise
            // read these fields. The stems are expanded here, so Congugations holds the four-form
            // list while topics are built.
            KeyPhrases = StorageEngine.GetTagFile(KEY_PHRASE_FILE, KeyPhrases);
            WildcardPhrases = StorageEngine.GetTagFile(WILDCARD_PHRASE_FILE, WildcardPhrases);
            NoiseWords = StorageEngine.GetTagFile(NOISE_WORD_FILE, NoiseWords);
            Congugations = BuildConjugations(StorageEngine.GetTagFile(CONGUGATE_PHRASE_FILE, Congugations));

            Dictionary<string, ClipTopic> keywordList = FirstPass(item);

            // Only the keys reach the result, in the dictionary's enumeration order; the counts
            // and thumbnails in the ClipTopic values are not used.
            foreach (string key in keywordList.Keys)
            {
                returnString.AppendFormat("{0};", key);
            }

            // remove the last semi-colon
            if (returnString.Length > 0)
            {
                returnString.Remove(returnString.Length - 1, 1);
            }

            return returnString.ToString();
        }

        /// <summary>
        /// Collects keywords from the description, the title and the URL's file name without
        /// extension, in that order. TopicCount counts sources, not repetitions, because
        /// PhraseBreaker's per-text counts are ignored: "Hawaii" in both title and description
        /// gives 2. Description, Title and Url are read through Length, so they must not be null.
        /// </summary>
        private Dictionary<string, ClipTopic> FirstPass(ClipShowMetadata item)
        {
            Dictionary<string, ClipTopic> keywords = new Dictionary<string, ClipTopic>();
            Dictionary<string, long> phraseList;

            if (item.Description.Length > 0)
            {
                phraseList = PhraseBreaker(item.Description, ' ');
                foreach (string phrase in phraseList.Keys)
                {
                    if (keywords.ContainsKey(phrase))
                    {
                        keywords[phrase].TopicCount += 1;
                        keywords[phrase].ThumbnailSample = item.ThumbnailUrl;
                    }
                    else
                    {
                        keywords.Add(phrase, new ClipTopic(phrase, 1, 0, item.ThumbnailUrl));
                    }
                }
            }

            if (item.Title.Length > 0)
            {
                phraseList = PhraseBreaker(item.Title, ' ');
                foreach (string phrase in phraseList.Keys)
                {
                    if (keywords.ContainsKey(phrase))
                    {
                        keywords[phrase].TopicCount += 1;
                        keywords[phrase].ThumbnailSample = item.ThumbnailUrl;
                    }
                    else
                    {
                        keywords.Add(phrase, new ClipTopic(phrase, 1, 0, item.ThumbnailUrl));
                    }
                }
            }

            if (item.Url.Length > 0)
            {
                phraseList = PhraseBreaker(Path.GetFileNameWithoutExtension(item.Url), ' ');
                foreach (string phrase in phraseList.Keys)
                {
                    if (keywords.ContainsKey(phrase))
                    {
                        keywords[phrase].TopicCount += 1;
                        keywords[phrase].ThumbnailSample = item.ThumbnailUrl;
                    }
                    else
                    {
                        keywords.Add(phrase, new ClipTopic(phrase, 1, 0, item.ThumbnailUrl));
                    }
                }
            }

            // The URL's last folder is used only when none of the three sources produced a
            // keyword. For "C:\Videos\Hawaii\1234.avi" with an empty title and description, the
            // file name "1234" is a number and is dropped, so "Hawaii" comes from the folder.
            if (keywords.Count < 1)
            {
                if (item.Url.Length > 0)
                {
                    // Splits on backslash only. GetDirectoryName gives "C:\Videos\Hawaii", and the
                    // final part is "Hawaii".
                    string[] parts = Path.GetDirectoryName(item.Url).Split(new char[] { '\\' });
                    phraseList = PhraseBreaker(parts[parts.Length - 1], ' ');
                    foreach (string phrase in phraseList.Keys)
                    {
                        if (keywords.ContainsKey(phrase))
                        {
                            keywords[phrase].TopicCount += 1;
                            keywords[phrase].ThumbnailSample = item.ThumbnailUrl;
                        }
                        else
                        {
                            keywords.Add(phrase, new ClipTopic(phrase, 1, 0, item.ThumbnailUrl));
                        }
                    }
                }
            }

            return keywords;
        }

        /// <summary>
        /// For each ';'-separated topic, adds the number of items whose description, title or file
        /// name contains it as a case-sensitive substring. An item matching two topics counts
        /// twice: for "Hawaii;Beach" and one item titled "Hawaii Beach", the result is 2. An empty
        /// topic, as from an empty keywords string, matches every item.
        /// </summary>
        private long MediaCount(ClipShowContent source, string keywords)
        {
            string[] components = keywords.Split(new char[] { ';' });
            long count = 0;

            foreach (string topic in components)
            {
                foreach (ClipShowMetadata item in source.MediaItems)
                {
                    if ((item.Description.Contains(topic)) || (item.Title.Contains(topic)) || (Path.GetFileNameWithoutExtension(item.Url).Contains(topic)))
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Returns true for noise words, expanded verb forms and ordinals such as "21st". Noise
        /// words are compared in lower case on both sides, so "Monday" in the list matches too.
        /// </summary>
        private bool CheckForNoise(string source)
        {
            bool result = false;
            foreach (string noise in NoiseWords)
            {
                if (source.ToLower().Equals(noise.ToLower()))
                {
                   result = true;
                   break;
                }
            }

            if (result)
            {
                return result;
            }


            // Only the source is lower-cased here. Because the forms come from BuildConjugations,
            // a word like "playing" counts as noise.
            foreach (string word in Congugations)
            {
                if (source.ToLower().Equals(word))
                {
                    result = true;
                    break;
                }
            }

            if (result)
            {
                return result;
            }

            // check for numerics
            if ((source.ToLower().EndsWith("rd"))||
                (source.ToLower().EndsWith("st"))||
                (source.ToLower().EndsWith("nd"))||
                (source.ToLower().EndsWith("th")))
            {
                // A two-character word makes Substring start at -1. That exception is caught too,
                // so "th" alone is not treated as an ordinal.
                try
                {
                    if (Convert.ToInt32(source.Substring(source.Length - 3, 1)) >= 0)
                    {
                        result = true;
                    }
                }
                catch
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// The two tests both check the original string and cannot match at once, so at most one
        /// trailing piece is removed. "Joe's" gives "Joe", "Joe's," gives "Joe's" and "(Tahoe)"
        /// gives "(Tahoe". An empty string comes back unchanged.
        /// </summary>
        private string Scrubber(string source)
        {
            string temp = source;

            // check for possessive
            if (source.EndsWith("'s"))
            {
                temp = source.Substring(0, source.Length - 2);
            }

            if (source.EndsWith(".") || source.EndsWith(")") || source.EndsWith(";") || source.EndsWith("?") || source.EndsWith("'") || source.EndsWith(","))
            {
                temp = source.Substring(0, source.Length - 1);
            }

            return temp;
        }

        /// <summary>
        /// Maps each keyword found in source to how often it occurred there. Key phrases and
        /// wildcard phrases are matched against the untouched source but removed from newSource.
        /// Only newSource is later split into single words, so the words of those phrases are not
        /// counted again on their own.
        /// </summary>
        private Dictionary<string, long> PhraseBreaker(string source, char delimeter)
        {
            Dictionary<string, long> result = new Dictionary<string, long>();
            string newSource = source;

            // look for the known words and phrases (always capitalize appropriately)
            foreach (string phrase in KeyPhrases)
            {
                // Case-sensitive substring match. Each listed phrase is added once with count 1
                // however often it appears, and every occurrence is removed from the text that is
                // split later. This is why "Birthday Party" needs its own entry beside "birthday
                // party".
                if (source.Contains(phrase))
                {
                    result.Add(phrase, 1);
                    newSource = newSource.Replace(phrase, "");
                }
            }


            // Each pattern must hold two space-separated words, since part[1] is read. An "X" on
            // the left pairs the matched word with the word before it; an "X" on the right pairs
            // it with the word after. Only the first match per pattern is taken.
            foreach (string pattern in WildcardPhrases)
            {
                string[] part = pattern.Split(new char[] { ' ' });
                if (part[0].Equals("X"))
                {
                    if (source.Contains(part[1]))
                    {
                        // A word must equal the pattern word exactly, so "Vacation," with a comma
                        // does not match. Searching source rather than newSource lets a key phrase
                        // be counted again: in "Smith Family Vacation", "Family Vacation" is added
                        // as a key phrase, then "X Vacation" pairs "Family" with "Vacation" and
                        // raises that entry to 2.
                        string[] words = source.Split(new char[] { ' ' });
                        for (int i = 1; i < words.Length; i++)
                        {
                            if (words[i].Equals(part[1]))
                            {
                                // The stored key is scrubbed, but the text removed below uses the
                                // raw words. So "Bob's trip" is stored as "Bob trip" and removed
                                // as "Bob's trip".
                                string newWord = String.Format("{0} {1}", Scrubber(words[i - 1]), Scrubber(words[i]));
                                if (result.ContainsKey(newWord))
                                {
                                    result[newWord] += 1;
                                }
                                else
                                {
                                    result.Add(newWord, 1);
                                }
                                newSource = newSource.Replace(String.Format("{0} {1}", words[i - 1], words[i]), "");
                                break;
                            }
                        }
                    }
                }

                if (part[1].Equals("X"))
                {
                    if (source.Contains(part[0]))
                    {
                        string[] words = source.Split(new char[] { ' ' });
                        // Stops one short of the end so that words[i + 1] exists. "Uncle Bob's"
                        // gives the key "Uncle Bob".
                        for (int i = 0; i < words.Length - 1; i++)
                        {
                            if (words[i].Equals(part[0]))
                            {
                                string newWord = String.Format("{0} {1}", Scrubber(words[i]), Scrubber(words[i + 1]));
                                if (result.ContainsKey(newWord))
                                {
                                    result[newWord] += 1;
                                }
                                else
                                {
                                    result.Add(newWord, 1);
                                }
                                newSource = newSource.Replace(String.Format("{0} {1}", words[i], words[i + 1]), "");
                                break;
                            }
                        }
                    }
                }
            }

            // Removed phrases leave double spaces behind, so a component can be empty. An empty
            // word is not noise, fails the Int32 parse and is then skipped by the length check,
            // like any one-character word.
            string[] component = newSource.Split(new char[] { delimeter });
            // Holds the words of an open parenthesised group. While it is non-empty, words are
            // appended to it instead of being added on their own.
            string comboName = "";
            foreach (string phrase in component)
            {
                string temp = Scrubber(phrase);

                // check for known noise words
                if (!CheckForNoise(temp))
                {
                    try
                    {
                        // A word that parses as an Int32, such as "2009" or "-5", is dropped; only
                        // words that fail the parse can become keywords.
                        int convert = Convert.ToInt32(temp);
                    }
                    catch (OverflowException)
                    {
                        // A number too long for Int32 is dropped like any other number.
                    }
                    catch (FormatException)
                    {
                        // multi word phrases end with a closing paren (Scrubber has already taken
                        // it off temp)
                        if (phrase.EndsWith(")") || temp.EndsWith(")"))
                        {
                            // A word ending in ')' closes a group started by "(". For example,
                            // "(Lake" and "Tahoe)" produce the single key "Lake Tahoe", and "(Tahoe)"
                            // gives "Tahoe". The words after it are read on their own again.
                            comboName = String.Format("{0} {1}", comboName, temp.TrimEnd(')')).Trim().TrimStart('(');
                            if (result.ContainsKey(comboName))
                            {
                                result[comboName] += 1;
                            }
                            else
                            {
                                result.Add(comboName, 1);
                            }
                            comboName = "";
                        }
                        else
                        {
                            if (comboName.Length > 0)
                            {
                                // Noise words and numbers inside a group never reach this point,
                                // so "(Trip to Lake Tahoe)" yields "Trip Lake Tahoe".
                                comboName = String.Format("{0} {1}", comboName, temp);
                                continue;
                            }
                            else
                            {
                                // check to see if a preceding paren is the first character
                                if (temp.StartsWith("("))
                                {
                                    // Strips only the "(" and opens the group. A word like
                                    // "(Tahoe)", which also closes the group, took the branch
                                    // above instead.
                                    comboName = temp.Substring(1, temp.Length - 1);
                                    continue;
                                }

                                // Single characters are dropped, and a repeat within the same text
                                // raises the count rather than adding a new key.
                                if (temp.Length > 1)
                                {
                                    if (!result.ContainsKey(temp))
                                    {
                                        result.Add(temp, 1);
                                    }
                                    else
                                    {
                                        result[temp] += 1;
                                    }
                                }
                            }
                        }
                    }
                }

                // A number or noise word that ends a group is dropped like any other, and still
                // closes the group.
                if (comboName.Length > 0 && phrase.EndsWith(")"))
                {
                    // In "(Tahoe 2009)", the word "(Tahoe" opens the group and "2009)" is a
                    // number, so "Tahoe" is added here.
                    if (result.ContainsKey(comboName))
                    {
                        result[comboName] += 1;
                    }
                    else
                    {
                        result.Add(comboName, 1);
                    }
                    comboName = "";
                }
            }

            return result;
        }

        /// <summary>
        /// Orders ClipTopic objects by TopicCount, highest first, for sorts that take a
        /// System.Collections.IComparer. Both arguments must be ClipTopic instances.
        /// </summary>
        public sealed class ClipTopicComparer : System.Collections.IComparer
        {
            public int Compare(Object first, Object second)
            {
                ClipTopic a = first as ClipTopic;
                ClipTopic b = second as ClipTopic;

                // Comparing b to a reverses the usual order. For counts 3 and 1, Compare(first=3,
                // second=1) returns -1, so the topic with 3 sorts first; equal counts return 0.
                return (b.TopicCount.CompareTo(a.TopicCount));
            }
        }
    }
}
