/*
 * Holds a command's name and the clip length it applies to as a plain settable pair. The
 * constructors let either or both be given up front; otherwise the name is empty and the length is
 * ClipLengths.All.
 */
using Microsoft.MediaCenter.UI;
using ClipShow2.MediaTypes;
namespace ClipShowShell.Code
{
    public class CommandBarItem
    {

        private string _commandName = "";
        /// <summary>
        /// All stays the default unless the two-argument constructor or the setter replaces it.
        /// </summary>
        private ClipLengths _commandLength = ClipLengths.All;

        public CommandBarItem()
        {

        }

        public CommandBarItem(string commandName)
        {
            _commandName = commandName;
        }

        public CommandBarItem(string commandName, ClipLengths commandClipLength)
        {
            _commandName = commandName;
            _commandLength = commandClipLength;
        }

        #region Properties

        public string CommandName
        {
            set
            {
                _commandName = value;
            }
            get
            {
                return _commandName;
            }
        }

        public ClipLengths CommandLength
        {
            set
            {
                _commandLength = value;
            }
            get
            {
                return _commandLength;
            }
        }

        #endregion //Properties



    }
}
