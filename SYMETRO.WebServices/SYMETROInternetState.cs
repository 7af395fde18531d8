/*
 * Connection states kept by InternetConnection. Its Online property treats both Online and
 * Overridden as online, while Offline and Disabled count as offline.
 */
namespace SYMETRO.WebServices {


    public enum SYMETROInternetState {

        /// <summary>Online</summary>
        Online = 0,

        /// <summary>Offline</summary>
        Offline = 1,

        /// <summary>Overridden</summary>
        Overridden = 2,

        /// <summary>Disabled</summary>
        Disabled = 3,
    }
}
