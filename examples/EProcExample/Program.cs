/*
 * Runs one client session from the command line. It registers a service for the given URL, user
 * and password, and prints the service test result and the index. It then fetches, prints and
 * marks processed each document that the index lists, and sends the text of an optional
 * fourth-argument file as an order. Exit code 0 means success, 1 an EProcComException, 2 too few
 * arguments.
 */
using System;
using System.IO;
using System.Xml;
using SYMETRO.ComInterface;

namespace EProcExample
{
    /// <summary>
    /// Does a COM client's part: fetches the index and each document, marks them processed, and
    /// sends an order when one is given.
    /// Usage: EProcExample.exe URL USER PASSWORD [ORDERFILE]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("Usage: EProcExample.exe URL USER PASSWORD [ORDERFILE]");
                return 2;
            }
            // Created before the try so that the finally disposes it on every exit path, including
            // exit code 1.
            EProcServiceFactory factory = new EProcServiceFactory();
            try
            {
                EProcService service = factory.Add(args[0], args[1], args[2]);
                Console.WriteLine("Test: " + service.Test());
                string index = service.FetchIndex();
                Console.WriteLine(index);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(index);
                // The // path matches DocumentID under a DocumentSummary at any depth, so an index
                // with no summaries skips the loop.
                foreach (XmlNode id in doc.SelectNodes("//DocumentSummary/DocumentID"))
                {
                    Console.WriteLine(service.FetchDoc(id.InnerText));
                    // Marking comes after the fetch, so if a document's fetch throws, that
                    // document stays unmarked and the loop stops there.
                    service.UpdateDocumentStatus(id.InnerText, true);
                }
                if (args.Length > 3)
                {
                    Console.WriteLine("SendOrder: " + service.SendOrder(File.ReadAllText(args[3])));
                }
                return 0;
            }
            catch (EProcComException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
            finally
            {
                factory.Dispose();
            }
        }
    }
}
