/*
 * Declares a single Clear operation for a platform cookie store.
 */
namespace SyvoLio.Interfaces
{
    public interface IClearCookies
    {
        void Clear();
    }
}
