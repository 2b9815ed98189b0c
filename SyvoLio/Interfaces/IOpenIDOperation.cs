/*
 * Declares asynchronous login, logout and refresh-token operations; login receives the
 * IUserDialogs instance to use.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace SyvoLio.Interfaces
{
    public interface IOpenIDOperation
    {
        Task<bool> LoginAsync(IUserDialogs userDialogs);

        Task<bool> LogoutAsync();

        Task GetRefreshToken(string currentRefreshToken);
    }
}
