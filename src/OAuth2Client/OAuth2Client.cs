/*
 * Declares matching synchronous and task-based contracts for reading client secrets and
 * credentials and for storing credentials, which returns a Credentials value.
 */
using System.Threading.Tasks;

namespace OAuth2Client
{
    public interface IStorage
    {
        Secrets GetSecrets();
        Credentials GetCredentials();
        Credentials StoreCredentials(Credentials credentials);
    }

    public interface IStorageAsync
    {
        Task<Secrets> GetSecretsAsync();
        Task<Credentials> GetCredentialsAsync();
        Task<Credentials> StoreCredentialsAsync(Credentials credentials);
    }
}
