using System;
using System.Runtime.InteropServices;

namespace SYMETRO.ComInterface
{
    /// <summary>
    /// The interface to the EProcService factory
    /// </summary>
    [Guid("649986C4-5D65-447c-B4FB-3E8822FBE027"),InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEProcServiceFactory
    {
        /// <summary>
        /// Return the EProcService object matching a given url
        /// </summary>
        /// <param name="wsUrl">The desired url</param>
        /// <returns>An EProcService object</returns>
        [DispId(1)]
        EProcService Item(string wsUrl);

        /// <summary>
        /// Create and return an EProcService object with the specified url, username and password
        /// </summary>
        /// <param name="wsUrl">The url of the web service interface</param>
        /// <param name="userName">The username required to login to the interface</param>
        /// <param name="password">The password required to login to the interface</param>
        /// <returns>The created or existing EProcService object</returns>
        [DispId(2)]
        EProcService Add(string wsUrl, string userName, string password);

        /// <summary>
        /// The number of objects in the set
        /// </summary>
        [DispId(3)]
        int Count { get; }
        /// <summary>
        /// Remove all EProcService objects in the set
        /// </summary>
        [DispId(4)]
        void Clear();
        /// <summary>
        /// The InternetConnection object related to all EProcService objects in the set
        /// </summary>
        [DispId(5)]
        InternetConnection Connection { get; }
    }
}
