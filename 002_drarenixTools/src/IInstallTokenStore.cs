/*
 * Declares how a single install token string is loaded, saved and cleared.
 */
using System.Threading.Tasks;

namespace drarenix.Tools
{
    public interface IInstallTokenStore
    {
        Task<string?> LoadAsync();
        Task SaveAsync(string token);
        Task ClearAsync();
    }
}
