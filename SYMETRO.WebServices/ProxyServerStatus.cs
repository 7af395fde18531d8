/*
 * Classifies why a connection probe failed; Unknown means no proxy-related cause was found.
 */
namespace SYMETRO.WebServices {
    using System;
    
    
    [FlagsAttribute()]
    public enum ProxyServerStatus {
        Unknown = 0,
        AddressError = 1,
        AuthenticationError = 2,
    }
}
