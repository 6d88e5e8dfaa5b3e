/*
 * Checks that Secrets.FromJson reads redirect URIs lazily and in order, that a bad entry fails
 * during enumeration, that disposing an enumerator ends it, and that ToJson output reads back to
 * the same URIs. Each test parses JSON text and compares the result with Expected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FSharp.Data;
using Xunit;

namespace OAuth2Client.Tests
{
    /// <summary>
    /// Reads and writes client secrets through Secrets.FromJson and Secrets.ToJson.
    /// </summary>
    public class SecretsTests
    {
        private const string TwoUris = "{\"redirect_uris\": [\"https://example.com/callback\", \"http://localhost:8080/done\"]}";

        /// <summary>
        /// Must match TwoUris entry by entry, since Assert.Equal compares sequences in order.
        /// </summary>
        private static readonly Uri[] Expected =
        {
            new Uri("https://example.com/callback"),
            new Uri("http://localhost:8080/done"),
        };

        [Fact]
        public void ReadsRedirectUrisInOrderOnEveryEnumeration()
        {
            Secrets secrets = Secrets.FromJson(JsonValue.Parse(TwoUris));

            Assert.Equal(Expected, secrets.RedirectUris.ToList());
            // A second enumeration must yield the same list, so reading can be repeated.
            Assert.Equal(Expected, secrets.RedirectUris.ToList());
        }

        [Fact]
        public void FailsAtTheEntryNotAtConstructionAndEndsAtOnceWhenEmpty()
        {
            Secrets missing = Secrets.FromJson(JsonValue.Parse("{\"client_id\": \"id\"}"));
            using (IEnumerator<Uri> uris = missing.RedirectUris.GetEnumerator())
            {
                // xUnit's Assert.Throws requires the exact type, so this must be a plain
                // Exception, not a subclass.
                Assert.Throws<Exception>(() => uris.MoveNext());
            }

            Secrets malformed = Secrets.FromJson(JsonValue.Parse("{\"redirect_uris\": [\"https://example.com/callback\", \"not a uri\"]}"));
            using (IEnumerator<Uri> uris = malformed.RedirectUris.GetEnumerator())
            {
                Assert.True(uris.MoveNext());
                Assert.Equal(Expected[0], uris.Current);
                // The first entry still arrives before the malformed second one throws.
                Assert.Throws<UriFormatException>(() => uris.MoveNext());
            }

            Assert.Empty(Secrets.FromJson(JsonValue.Parse("{\"redirect_uris\": []}")).RedirectUris);
        }

        [Fact]
        public void DisposingAnEnumeratorEndsIt()
        {
            IEnumerator<Uri> uris = Secrets.FromJson(JsonValue.Parse(TwoUris)).RedirectUris.GetEnumerator();
            Assert.True(uris.MoveNext());

            uris.Dispose();

            // MoveNext returns false after Dispose even though one URI remains.
            Assert.False(uris.MoveNext());
        }

        [Fact]
        public void WrittenSecretsReadBackAsTheSameUris()
        {
            JsonValue written = Secrets.FromJson(JsonValue.Parse(TwoUris)).ToJson();

            // Each written entry must be a JSON string for FromJson to parse it again.
            Assert.All(written.GetProperty("redirect_uris").AsArray(), uri => Assert.True(uri.IsString));
            Assert.Equal(Expected, Secrets.FromJson(written).RedirectUris.ToList());
        }
    }
}
