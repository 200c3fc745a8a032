/*
 * Describes one filter as a display name, a filter kind and a value kept as a string. A
 * parameterless instance is a Year filter named and valued 1980, and every field can be replaced
 * through its property.
 */
using System;
using Microsoft.MediaCenter.UI;
using ClipShow2.MediaTypes;

namespace ClipShowShell.Code
{
    public class MediaFilter
    {

        private FilterTypeEnum _filterType = FilterTypeEnum.Year;
        private string _filterValue = "1980";
        private string _filterName = "1980";


        public MediaFilter()
        {

        }

        public MediaFilter(string Name, FilterTypeEnum Type, string Value)
        {
            _filterName = Name;
            _filterType = Type;
            _filterValue = Value;
        }


        public string Name
        {
            set
            {
                _filterName = value;
            }
            get
            {
                return _filterName;
            }
        }

        /// <summary>
        /// Kept as text for every filter kind; YearComparer parses it with Convert.ToInt32 when
        /// sorting year filters.
        /// </summary>
        public string Value
        {
            set
            {
                _filterValue = value;
            }
            get
            {
                return _filterValue;
            }
        }

        public FilterTypeEnum Type
        {
            set
            {
                _filterType = value;
            }
            get
            {
                return _filterType;
            }
        }
    }

}
