/*
 * Tests how Topics builds topics from clip titles, descriptions and file names. BuildTopics counts
 * words and phrases across a library, merges variants that differ only in case, and folds related
 * phrases together. BuildSingleTopic joins one clip's phrases and words with semicolons, keeps
 * groups in parentheses as one phrase, and drops numbers.
 */
using System.Collections;
using Dalvatec.ClipShow;
using Dalvatec.WMVHelper;
using Xunit;

namespace ClipShow.Tests
{
    public class TopicsTests : Sandbox
    {
        /// <summary>
        /// Uses the file name in both the Url and the ThumbnailUrl, so tests can tell which clip
        /// supplied a thumbnail.
        /// </summary>
        private static MediaMetaData Item(string title, string description, string file)
        {
            return new MediaMetaData { Title = title, Description = description, Url = "/v/" + file + ".wmv", ThumbnailUrl = "/t/" + file + ".jpg" };
        }

        [Fact]
        public void TopicsKeepCommonWordsMergeTwinsAndRelatedPhrasesAndSort()
        {
            ClipShowContent library = new ClipShowContent();
            for (int i = 0; i < 6; i++)
            {
                library.MediaItems.Add(Item("Disney World", "", "d" + i));
                library.MediaItems.Add(Item("Beach", i < 5 ? "sunny beach" : "windy beach", "b" + i));
            }
            // The single "Disney parade" clip should fold into the "Disney World" topic, giving it
            // a count of 7.
            library.MediaItems.Add(Item("Disney parade", "", "p"));

            ArrayList topics = new Topics().BuildTopics(library);

            Assert.Equal(2, topics.Count);
            ClipTopic beach = (ClipTopic)topics[0], disney = (ClipTopic)topics[1];
            // Beach counts 12 because each of its 6 clips supplies both "Beach" and "beach". It is
            // listed first because it has the higher count, and its sample thumbnail comes from
            // the first beach clip, b0.
            Assert.Equal(new object[] { "Beach", 12L, "Beach;beach", 12L, "/t/b0.jpg" }, new object[] { beach.Topic, beach.TopicCount, beach.Keywords, beach.MediaCount, beach.ThumbnailSample });
            Assert.Equal(new object[] { "Disney World", 7L, "Disney World;Disney" }, new object[] { disney.Topic, disney.TopicCount, disney.Keywords });
        }

        [Fact]
        public void SingleTopicJoinsPhrasesAndWordsOfOneClip()
        {
            // "cake" comes from the file name, while "at", "the" and "7" are dropped.
            Assert.Equal("Birthday party;lake;cake", new Topics().BuildSingleTopic(Item("Birthday party at the lake", "", "cake 7")));
        }

        [Fact]
        public void GroupInParenthesesIsOneTopicAndTheWordsAfterItCount()
        {
            Assert.Equal("Lake Tahoe;hike;Monterey;beach", new Topics().BuildSingleTopic(Item("(Lake Tahoe) hike, (Monterey) beach", "", "1")));
            // The number inside the parentheses is dropped and only "Christmas" is kept from the
            // group.
            Assert.Equal("Christmas;Beach", new Topics().BuildSingleTopic(Item("(Christmas 2008) Beach", "", "1")));
        }

        [Fact]
        public void NumberBeyondInt32IsDroppedLikeOtherNumbers()
        {
            // 20070304123456 is greater than Int32's maximum of 2,147,483,647, yet it is still
            // dropped like any other number.
            Assert.Equal("Goal", new Topics().BuildSingleTopic(Item("Goal 20070304123456", "", "1")));
        }
    }
}
