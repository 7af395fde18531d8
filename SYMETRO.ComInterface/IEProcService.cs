using System;
using System.Runtime.InteropServices;

namespace SYMETRO.ComInterface
{
    /// <summary>
    /// The Interface to the main EProcService object
    /// </summary>
    [Guid("32805FEC-577C-4735-93F4-B5797B72EDAF"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEProcService
    {
        /// <summary>
        /// Asks the server if the eProcurement service is enabled for this establishment.
        /// If so an off line authenticator is returned.
        /// </summary>
        /// <returns>The a unique identifier if the eProcurement service is enabled.</returns>
        [DispId(1)]
        string ChangePassword();

        /// <summary>
        /// Return an XML list of all contents in the eProc Business Message inboxes
        /// </summary>
        /// <returns>An XML formatted string, containing the list of documents in the eProcBMInboxes</returns>
        [DispId(2)]
        string FetchIndex();

        /// <summary>
        /// Fetch a list of all eProc Business Messages since a given time
        /// </summary>
        /// <param name="beginDate">The first of the  period to check for</param>
        /// <returns>An XML formatted string, containing the list of documents in the eProcBMInboxes since a given date</returns>
        [DispId(3)]
        string FetchIndexFromDate(DateTime beginDate);
        /// <summary>
        /// Updates the status of a specified document 
        /// </summary>
        /// <param name="docID">The id of the document.  This value is taken from the DocumentSummary > DocumentID 
        /// element of the document retrieved from the web service</param>
        /// <param name="processed">Pass in true to set the status to processed or otherwise pass in false to set 
        /// the status to not processed.</param>
        /// <returns>True if the status was updated successfully, otherwise false</returns>
        [DispId(4)]
        bool UpdateDocumentStatus(string docID, bool processed);

        /// <summary>
        /// Gets a downloadable document, the first entry is the id of the desired document, 
        /// the subsequent entries are the document content downloadable in chunks of 5 mega bytes
        /// or less, each argument being string encoded as bas e64Binary
        /// </summary>
        /// <param name="docID">The id of the document.</param>
        /// <returns>The document</returns>
        [DispId(5)]
        string FetchDoc(string docID);
        /// <summary>
        /// Send an order confirmation to the service. 
        /// </summary>
        /// <param name="document">The MC_Order_Confirm document to be sent</param>
        /// <returns>If successful, returns true.</returns>
        [DispId(6)]
        bool SendOrder(string document);
        /// <summary>
        /// Reset the now object and unacknowledged message flags in the database
        /// </summary>
        /// <returns>True if successfully reset flags</returns>
        [DispId(7)]
        bool ResetAll();
        /// <summary>
        /// Tests the service is supporting correct protocol and available for the operations.
        /// </summary>
        /// <returns>"True" if everything is fine, otherwise, "false"</returns>
        [DispId(8)]
        bool Test();
        /// <summary>
        /// The wait period before exiting the connection attempt, to begin using synchronous behaviour
        /// </summary>
        [DispId(9)]
        int Timeout { get; set; }
        /// <summary>
        /// Create a new web service credentials object based on the username and password provided.
        /// </summary>
        /// <param name="userName">The username to login with</param>
        /// <param name="password">The password to use for authentication</param>
        [DispId(10)]
        void SetWebServiceCredentials(string userName, string password);

    }
}
