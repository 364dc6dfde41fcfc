using System;

namespace Intuit.Dalvevik.Wte.Service.Reporter
{
    /// <summary>
    /// Specifies the help information to get.
    /// </summary>
    public class HelpContext
    {
        /// <summary>
        /// Actual filename as stored in the Help database
        /// </summary>
        public string HelpScreenId
        {
            // The backing fields start as string.Empty, so these getters return "" rather than
            // null until a value is assigned.
            get { return myHelpScreenId; }
            set { myHelpScreenId = value; }
        }

        /// <summary>
        /// HelpScreen Type currently "Topic" or "Search"
        /// </summary>
        public string ScreenType
        {
            // The comment lists "Topic" and "Search", but this value is an unchecked string and
            // the setter accepts anything.
            get { return myScreenType; }
            set { myScreenType = value; }
        }

        /// <summary>
        /// Help search string
        /// </summary>
        public string HelpSearchString
        {
            get { return myHelpSearchString; }
            set { myHelpSearchString = value; }
        }

        /// <summary>
        /// Actual filename as stored in the Help database
        /// </summary>
        private string myHelpScreenId = string.Empty;

        /// <summary>
        /// HelpScreen Type currently "Topic" or "Search"
        /// </summary>
        private string myScreenType = string.Empty;

        /// <summary>
        /// Help search string
        /// </summary>
        private string myHelpSearchString = string.Empty;
    }
}
