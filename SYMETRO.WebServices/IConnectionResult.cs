/*
 * Outcome of a connection probe that may still be running in the background.
 */
namespace SYMETRO.WebServices {
    public interface IConnectionResult {
        bool Done { get; }

        bool Result { get; }

        ProxyServerStatus ProxyStatus { get; }

    }
}
