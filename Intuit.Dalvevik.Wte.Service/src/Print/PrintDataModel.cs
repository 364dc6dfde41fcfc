using System;
using System.Collections.Generic;

namespace Intuit.Dalvevik.Wte.Service.Print
{
    #region K1PrintItem
    /// <summary>
    /// Provides an data structure for a k1 recipient.
    /// </summary>
    public class K1PacketEntry
    {
        /// <summary>
        /// Gets or sets the Recipient Name
        /// </summary>
        public string RecipientName
        {
            // The constructors run no validation, so the recipient name may be null.
            get { return myRecipientName; }
            set { myRecipientName = value; }
        }

        /// <summary>
        /// Gets or sets  the list of form copies to print
        /// </summary>
        public List<string> FormCopyAddresses
        {
            // The list is not created, so FormCopyAddresses stays null until it is assigned.
            get { return myFormCopyAddresses; }
            set { myFormCopyAddresses = value; }
        }

        /// <summary>
        /// Recipient Name
        /// </summary>
        private string myRecipientName;

        /// <summary>
        /// List of form copies to print
        /// </summary>
        private List<string> myFormCopyAddresses;
    }
    #endregion

    #region FormSetPrintItem
    /// <summary>
    /// Provides an item that can be printed as a form set.
    /// </summary>
    public class FormSetPrintItem : PrintItem
    {
        /// <summary>
        /// Initializes a new instance of the FormSetPrintItem class.
        /// </summary>
        /// <param name="identifier">Identifier of the form set.</param>
        /// <param name="description">Description of the form set.</param>
        public FormSetPrintItem(string identifier, string description) :
            base(identifier, description)
        {
        }

        /// <summary>
        /// Gets or sets the marshal data.
        /// </summary>
        public string MarshalData { get; set; }

        /// <summary>
        /// Gets or sets the form set id.
        /// </summary>
        public string FormSetId { get; set; }
    }
    #endregion

    #region FormPrintItem
    /// <summary>
    /// Provides an item that can be printed as a single form.
    /// </summary>
    public class FormPrintItem : PrintItem
    {
        /// <summary>
        /// Initializes a new instance of the FormPrintItem class. 
        /// </summary>
        /// <param name="identifier">Identifier of the form.</param>
        /// <param name="description">Description of the form.</param>
        /// <param name="estimatedPages">Estimated number of physical pages for the form.</param>
        public FormPrintItem(string identifier, string description, int estimatedPages) :
            base(identifier, description, estimatedPages)
        {
        }

        /// <summary>
        /// Gets or sets the form marshal data.
        /// </summary>
        public List<string> FormMarshalList { get; set; }
    }
    #endregion

    #region PrintItem
    /// <summary>
    /// Provides a base class for a single item that can be printed, i.e., a form or a form set.
    /// </summary>
    public abstract class PrintItem
    {
        /// <summary>
        /// Initializes a new instance of the PrintItem class.
        /// </summary>
        /// <param name="identifier">The unique identifier for this print item.</param>
        /// <param name="description">The display text for the print item.</param>
        public PrintItem(string identifier, string description)
        {
            // Identifier and DisplayText are stored as passed, with no null or uniqueness check.
            this.Identifier = identifier;
            this.DisplayText = description;
        }

        /// <summary>
        /// Initializes a new instance of the PrintItem class.
        /// </summary>
        /// <param name="identifier">The unique identifier for this print item.</param>
        /// <param name="description">The display text for the print item.</param>
        /// <param name="estimatedPages">The estimated number of physical pages for the print item.</param>
        public PrintItem(string identifier, string description, int estimatedPages) :
            this(identifier, description)
        {
            // The chained constructor runs first and sets Identifier and DisplayText. Only the
            // page estimate is added here. Items built with the two-argument constructor keep
            // EstimatedPages at 0.
            this.EstimatedPages = estimatedPages;
        }

        /// <summary>
        /// Gets or sets the unique identifier for this print item.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the display text for this print item.
        /// </summary>
        public string DisplayText { get; set; }

        /// <summary>
        /// Gets or sets the estimated number of physical pages for this print item.
        /// </summary>
        public int EstimatedPages { get; set; }

        /// <summary>
        /// Gets or sets whether this print item has been checked for printing; default null.
        /// </summary>
        public bool? IsChecked { get; set; }
    }
    #endregion

    #region FormSetContainer
    /// <summary>
    /// Contains a hierarchy of items that can be printed; typically, a form set with options for
    /// printing the entire form set or the member forms of the form set.
    /// </summary>
    public class PrintFormSetContainer
    {
        /// <summary>
        /// FormSet is the parent item that prints the whole set. Forms holds its member items that
        /// can be printed one by one. Neither property is initialized, so both start as null.
        /// </summary>
        public PrintItem FormSet { get; set; }
        public List<PrintItem> Forms { get; set; }
    }
    #endregion

    #region PrintListContainer
	/// <summary>
	/// Contains a list of PrintFormSetContainers.
	/// </summary>
    public class PrintListContainer
    {
        /// <summary>
        /// The List of Items to be printed
        /// </summary>
        public List<PrintFormSetContainer> PrintList { get; set; }

        /// <summary>
        /// Gets or sets the marshal data.
        /// </summary>
        public String MarshalData { get; set; }
    }
    #endregion
}
