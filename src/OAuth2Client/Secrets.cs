using System;
using System.Collections.Generic;
using System.Linq;
using FSharp.Data;
using OAuthSequences;

namespace OAuth2Client
{
    /// <summary>
    /// Client secrets: the redirect URIs registered for the client.
    /// </summary>
    public class Secrets
    {
        /// <summary>
        /// Creates client secrets with the given redirect URIs.
        /// </summary>
        public Secrets(IEnumerable<Uri> redirectUris)
        {
            RedirectUris = redirectUris;
        }

        /// <summary>
        /// The redirect URIs registered for the client.
        /// </summary>
        public IEnumerable<Uri> RedirectUris { get; }

        /// <summary>
        /// Makes client secrets from a JSON body that holds "redirect_uris"; the entries are read
        /// lazily, each time the redirect URIs are enumerated.
        /// </summary>
        public static Secrets FromJson(JsonValue body)
        {
            return new Secrets(new GeneratedSequences.RedirectUriSequence(body, null, null, 0, null));
        }

        /// <summary>
        /// Returns the client secrets as a JSON body whose "redirect_uris" are JSON strings.
        /// </summary>
        public JsonValue ToJson()
        {
            JsonValue uris = JsonValue.NewArray(new GeneratedSequences.UriStringSequence(this, null, null, 0, null).ToArray());
            return JsonValue.NewRecord(new[] { Tuple.Create("redirect_uris", uris) });
        }
    }
}
