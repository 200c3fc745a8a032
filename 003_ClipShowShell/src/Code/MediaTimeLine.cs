/*
 * Models a media timeline. A MediaTimeLineYear keys its months by number in AvailableMonths, and
 * each MediaTimeLineMonth keeps a running item count and turns its month number into a full or
 * three-letter English name. The year and month numbers are set once by the constructors and have
 * no setters, so only the count changes, through IncrementMedia.
 */
using System.Collections.Generic;
using Microsoft.MediaCenter.UI;
using ClipShow2.MediaTypes;

namespace ClipShowShell.Code
{
    internal class MediaTimeLineMonth
    {

        private int _month = 1;
        /// <summary>
        /// Starts at 1 rather than 0, so a month that is created and then incremented twice reports
        /// a Count of 3.
        /// </summary>
        private long _mediaCount = 1;

        public MediaTimeLineMonth(int Month)
        {

            _month = Month;
        }

        /// <summary>
        /// Full name from MonthConvertLong, e.g. 9 gives September; the names are fixed English
        /// text, not the current culture.
        /// </summary>
        public string MonthLong
        {
            get
            {
                return MonthConvertLong(_month);
            }
        }

        public string MonthAbbr
        {
            get
            {
                return MonthConvert(_month);
            }
        }


        public void IncrementMedia()
        {
            _mediaCount++;
        }

        #region Class Properties

        public long Count
        {
            get
            {
                return _mediaCount;
            }
        }



        #endregion

        #region Static Methods

        internal static string MonthConvertLong(int Month)
        {

            // Only 1 through 12 match a case; anything else, such as 0 or 13, falls through to the
            // empty string below.
            switch (Month)
            {
                case 1:
                    return "January";
                case 2:
                    return "February";
                case 3:
                    return "March";
                case 4:
                    return "April";
                case 5:
                    return "May";
                case 6:
                    return "June";
                case 7:
                    return "July";
                case 8:
                    return "August";
                case 9:
                    return "September";
                case 10:
                    return "October";
                case 11:
                    return "November";
                case 12:
                    return "December";


            }

            return "";

        }
        /// <summary>
        /// Three-letter form of the same mapping; May is returned unchanged, and out-of-range
        /// numbers also give an empty string.
        /// </summary>
        internal static string MonthConvert(int Month)
        {

            switch (Month)
            {
                case 1:
                    return "Jan";
                case 2:
                    return "Feb";
                case 3:
                    return "Mar";
                case 4:
                    return "Apr";
                case 5:
                    return "May";
                case 6:
                    return "Jun";
                case 7:
                    return "Jul";
                case 8:
                    return "Aug";
                case 9:
                    return "Sep";
                case 10:
                    return "Oct";
                case 11:
                    return "Nov";
                case 12:
                    return "Dec";


            }

            return "";

        }
        #endregion


    }


    internal class MediaTimeLineYear
    {

        private int _year = 1980;

        /// <summary>
        /// Public and mutable: callers add months keyed by month number, and a Dictionary holds one
        /// entry per key, so Add with an existing month throws.
        /// </summary>
        public Dictionary<int, MediaTimeLineMonth> AvailableMonths = new Dictionary<int, MediaTimeLineMonth>();

        public MediaTimeLineYear(int Year)
        {
            _year = Year;
        }
        public int Year
        {
            get
            {
                return _year;
            }
        }
    }
}
