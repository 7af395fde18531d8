using System;
using SYMETRO.WebServices;
using System.Runtime.InteropServices;

namespace SYMETRO.ComInterface
{
    /// <summary>
    /// The EProcService object
    /// </summary>
    [Guid("DB941014-D0D7-404c-88A1-F20FB860E66B"), ProgId("SIMSeProcurement.EProcService")]
    [ClassInterface(ClassInterfaceType.None)]
    public class EProcService : IEProcService, IDisposable
    {
        /// <summary>
        /// The internal Web Service that provides the functionality for this class
        /// </summary>
        private EProcWebService eProcWS;
        /// <summary>
        /// Creates an instance of the EProcService webservice interface
        /// </summary>
        public EProcService()
        {
            eProcWS = new EProcWebService();
        }
        /// <summary>
        /// Creates an instance of the EProcService webservice interface
        /// </summary>
        /// <param name="wsUrl">The url of the web service</param>
        /// <param name="userName">The username required to login</param>
        /// <param name="password">The password required to login</param>
        public EProcService(string wsUrl,string userName,string password)
        {
            try
            {
                // Connection and credential failures at construction are turned into a typed
                // EProcComException here.
                eProcWS= new EProcWebService(wsUrl, userName, password);
            }
            catch (Exception ex)
            {
                // A default web service is still assigned before the rethrow, so the field is
                // never left null in an object that has been constructed.
                eProcWS = new EProcWebService();
                throw new EProcComException(ex);
            }
        }
        /// <summary>
        /// Asks the server if the eProcurement service is enabled for this establishment.
        /// If so an off line authenticator is returned.
        /// </summary>
        /// <returns>The a unique identifier if the eProcurement service is enabled.</returns>
        public string ChangePassword()
        {
            try
            {
                return eProcWS.ChangePassword();
            }
            catch (Exception ex)
            {
                throw new EProcComException(ex);
            }
        }

        /// <summary>
        /// Return an XML list of all contents in the eProc Business Message inboxes
        /// </summary>
        /// <returns>An XML formatted string, containing the list of documents in the eProcBMInboxes</returns>
        public string FetchIndex()
        {
            try
            {
                return eProcWS.FetchIndex();
            }
            catch (Exception ex)
            {
                throw new EProcComException(ex);
            }
        }

        /// <summary>
        /// Fetch a list of all eProc Business Messages since a given time
        /// </summary>
        /// <param name="beginDate">The first of the  period to check for</param>
        /// <returns>An XML formatted string, containing the list of documents in the eProcBMInboxes since a given date</returns>
        public string FetchIndexFromDate(DateTime beginDate)
        {
            try
            {
                return eProcWS.FetchIndexFromDate(beginDate);
            }
            catch (Exception ex)
            {
                throw new EProcComException(ex);
            }
        }
        /// <summary>
        /// Updates the status of a specified document 
        /// </summary>
        /// <param name="docID">The id of the document.  This value is taken from the DocumentSummary > DocumentID 
        /// element of the document retrieved from the web service</param>
        /// <param name="processed">Pass in true to set the status to processed or otherwise pass in false to set 
        /// the status to not processed.</param>
        /// <returns>True if the status was updated successfully, otherwise false</returns>
        public bool UpdateDocumentStatus(string docID, bool processed)
        {
            try
            {
                return eProcWS.UpdateDocumentStatus(docID, processed);
            }
            catch (Exception ex)
            {
                throw new EProcComException(ex);
            }
        }

        /// <summary>
        /// Gets a downloadable document, the first entry is the id of the desired document, 
        /// the subsequent entries are the document content downloadable in chunks of 5 mega bytes
        /// or less, each argument being string encoded as bas e64Binary
        /// </summary>
        /// <param name="docID">The id of the document.</param>
        /// <returns>The document</returns>
        public string FetchDoc(string docID)
        {
            try
            {
                return eProcWS.FetchDoc(docID);
            }
            catch (Exception ex)
            {
                throw new EProcComException(ex);
            }
        }
        /// <summary>
        /// Send an order confirmation to the service. 
        /// </summary>
        /// <param name="document">The MC_Order_Confirm document to be sent</param>
        /// <returns>If successful, returns true.</returns>
        public bool SendOrder(string document)
        {
            try
            {
                return eProcWS.SendOrder(document);
            }
            catch (Exception ex)
            {
                throw new EProcComException(ex);
            }
        }
        /// <summary>
        /// Reset the now object and unacknowledged message flags in the database
        /// </summary>
        /// <returns>True if successfully reset flags</returns>
        public bool ResetAll()
        {
            try
            {
                return eProcWS.ResetAll();
            }
            catch (Exception ex)
            {
                throw new EProcComException(ex);
            }
        }
        /// <summary>
        /// Tests the service is supporting correct protocol and available for the operations.
        /// </summary>
        /// <returns>"True" if everything is fine, otherwise, "false"</returns>
        public bool Test()
        {
            try
            {
               return eProcWS.Test();
            }
            catch (Exception e)
            {
                // The inner message is repeated in the outer text, so COM callers that only read
                // the message still see the underlying cause.
                throw new EProcComException("Failed to connect to the web service and retrieve valid XML:" + e.Message,e);
            }
        }
        /// <summary>
        /// The wait period before exiting the connection attempt, to begin using synchronous behaviour
        /// </summary>
        public int Timeout { get => eProcWS.Timeout;
            // The value is passed straight to WebClientProtocol.Timeout in milliseconds; that
            // property rejects negatives other than -1, and -1 means the call never times out.
            set{
                try
                {
                    eProcWS.Timeout = value;
                }
                catch (Exception ex)
                {
                    // The rejected value is put in the message so the caller can see which setting
                    // failed.
                    throw new EProcComException("Error setting a timeout of \"" + value.ToString() + "\" milliseconds on web service:" + ex.Message, ex) ;
                }
            }
        }

        /// <summary>
        /// Create a new web service credentials object based on the username and password provided.
        /// </summary>
        /// <param name="userName">The username to login with</param>
        /// <param name="password">The password to use for authentication</param>
        public void SetWebServiceCredentials(string userName, string password)
        {
            eProcWS.SetWebServiceCredentials(userName, password);
        }
        /// <summary>
        /// Dispose of the underlying webservice
        /// </summary>
        public void Dispose()
        {
            eProcWS.Dispose();
        }
    }
}
