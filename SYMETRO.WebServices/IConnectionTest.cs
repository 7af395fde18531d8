/*
 * Contract for starting a probe of the given address and returning a result that may still be
 * pending.
 */
namespace SYMETRO.WebServices {
    using System;


    public interface IConnectionTest {
        IConnectionResult TestInternetConnection(Uri testUri);
    }
}
