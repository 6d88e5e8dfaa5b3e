using System;
using System.IO;
using FSharp.Data;
using OAuth2Client;

namespace Example
{
    /// <summary>
    /// Reads client secrets from the JSON file named by the first argument, prints each redirect
    /// URI, then prints the secrets written back as JSON.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            Secrets secrets = Secrets.FromJson(JsonValue.Parse(File.ReadAllText(args[0])));
            foreach (Uri uri in secrets.RedirectUris)
            {
                Console.WriteLine(uri);
            }
            Console.WriteLine(secrets.ToJson().ToString());
        }
    }
}
