namespace OAuth2Client
{
    /// <summary>
    /// User credentials, kept and handed back by an IStorage or IStorageAsync that a caller implements.
    /// </summary>
    public class Credentials
    {
    }
}
