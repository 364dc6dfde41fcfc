using System;

namespace Intuit.Dalvevik.Wte.Service.GlobalSearch
{
    /// <summary>
    /// Contains event name and args for Map Global Search events.
    /// </summary>
    public class SearchConsts
    {
        /// <summary>
        /// Event raised when user executes a global search.
        /// </summary>
        public const string SearchCommand = "Intuit.Dalvevik.Wte.Kernet.ServiceCommands.SearchCommand";

        /// <summary>
        /// Event raised when we want to close the search results.
        /// </summary>
        public const string CloseSearchResults = "Intuit.Dalvevik.Wte.Kernet.ServiceCommands.CloseSearchResults";
    }

    /// <summary>
    /// Event args for global search events sent around in Map.
    /// </summary>
    public class SearchEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the SearchEventArgs class.
        /// </summary>
        /// <param name="keyword">The keyword to search for.</param>
        public SearchEventArgs(string keyword)
        {
            // The keyword is stored as given, including null or "". The args do no trimming or
            // validation.
            Keyword = keyword;
        }
        public string Keyword { get; set; }
    }
}
