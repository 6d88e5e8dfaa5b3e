/*
 * Two resumable enumerators: RedirectUriSequence yields each entry of a JSON body's
 * "redirect_uris" array as a Uri, and UriStringSequence turns the RedirectUris of a Secrets value
 * into JSON strings. Each keeps its progress in an int state (0 not started, 1 source opened, 2
 * item produced, 3 finished) alongside the open source enumerator, and GenerateNext advances one
 * item per call. Close and CheckClose handle disposing a half-read source, and GetFreshEnumerator
 * restarts enumeration over the same input.
 */
using System;
using System.Collections.Generic;
using FSharp.Data;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using OAuth2Client;

namespace OAuthSequences
{
    internal static class GeneratedSequences
    {
        /// <summary>
        /// Yields the "redirect_uris" entries of a JSON body as URIs.
        /// </summary>
        [Serializable]
        internal sealed class RedirectUriSequence : GeneratedSequenceBase<Uri>
        {
            public JsonValue body;
            public JsonValue element;
            /// <summary>
            /// Opened lazily on the first GenerateNext call and disposed when the sequence ends or
            /// is closed.
            /// </summary>
            public IEnumerator<JsonValue> enumerator;
            /// <summary>
            /// Only values 0 to 3 are used; 3 is terminal, and every later GenerateNext call
            /// returns 0.
            /// </summary>
            public int state;
            /// <summary>
            /// Exposed through LastGenerated; null before the first item and after the end.
            /// </summary>
            public Uri current;

            public RedirectUriSequence(JsonValue body, JsonValue element, IEnumerator<JsonValue> enumerator, int state, Uri current)
            {
                this.body = body;
                this.element = element;
                this.enumerator = enumerator;
                this.state = state;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 when current holds a new item and 0 when the sequence is exhausted. For
            /// example, with a two-string array, the first call opens the enumerator and yields the
            /// first Uri in state 2. The second call yields the second Uri. The third call finds
            /// MoveNext false, disposes the enumerator and moves to state 3.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<Uri> next)
            {
                if (state == 3)
                {
                    current = null;
                    return 0;
                }
                if (state != 1)
                {
                    if (state == 2)
                    {
                        element = null;
                    }
                    else
                    {
                        // The property is looked up only on the first call, not when the sequence
                        // is constructed.
                        enumerator = ((IEnumerable<JsonValue>)body.GetProperty("redirect_uris").AsArray()).GetEnumerator();
                        state = 1;
                    }
                    if (enumerator.MoveNext())
                    {
                        element = enumerator.Current;
                        state = 2;
                        // The Uri constructor throws UriFormatException on relative or malformed
                        // strings, which stops enumeration at that entry.
                        current = new Uri(element.AsString());
                        return 1;
                    }
                }
                // Disposing here means a sequence read to its end needs no separate Close.
                state = 3;
                LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
                enumerator = null;
                current = null;
                return 0;
            }

            public override void Close()
            {
                Exception error = null;
                // Dispose runs only when state is not 0, because no enumerator exists before the
                // first step. State becomes 3 before disposing, so a throwing Dispose still ends
                // the loop, and its exception is rethrown after the loop.
                while (state != 3)
                {
                    try
                    {
                        if (state != 0)
                        {
                            state = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
                        }
                        state = 3;
                        current = null;
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                }
                if (error != null)
                {
                    throw error;
                }
            }

            public override bool CheckClose
            {
                get
                {
                    // True only while a source enumerator may be open (states 1 and 2), meaning
                    // Close has cleanup to do.
                    switch (state)
                    {
                        case 0:
                        case 3:
                            return false;
                        default:
                            return true;
                    }
                }
            }

            public override Uri LastGenerated
            {
                get { return current; }
            }

            public override IEnumerator<Uri> GetFreshEnumerator()
            {
                // Shares body but starts at state 0 with nulls, so each enumeration reopens the
                // array independently.
                return new RedirectUriSequence(body, null, null, 0, null);
            }
        }

        /// <summary>
        /// Yields the redirect URIs of the client secrets as JSON strings.
        /// </summary>
        [Serializable]
        internal sealed class UriStringSequence : GeneratedSequenceBase<JsonValue>
        {
            /// <summary>
            /// RedirectUris is read only on the first GenerateNext call.
            /// </summary>
            public Secrets secrets;
            public Uri element;
            public IEnumerator<Uri> enumerator;
            public int state;
            public JsonValue current;

            public UriStringSequence(Secrets secrets, Uri element, IEnumerator<Uri> enumerator, int state, JsonValue current)
            {
                this.secrets = secrets;
                this.element = element;
                this.enumerator = enumerator;
                this.state = state;
                this.current = current;
            }

            /// <summary>
            /// Same state steps as RedirectUriSequence.GenerateNext, with Secrets.RedirectUris as
            /// the source instead of a JSON array.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<JsonValue> next)
            {
                if (state == 3)
                {
                    current = null;
                    return 0;
                }
                if (state != 1)
                {
                    if (state == 2)
                    {
                        element = null;
                    }
                    else
                    {
                        enumerator = secrets.RedirectUris.GetEnumerator();
                        state = 1;
                    }
                    if (enumerator.MoveNext())
                    {
                        element = enumerator.Current;
                        state = 2;
                        // Each Uri is stored as a JSON string of its ToString form.
                        current = JsonValue.NewString(element.ToString());
                        return 1;
                    }
                }
                state = 3;
                LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
                enumerator = null;
                current = null;
                return 0;
            }

            public override void Close()
            {
                Exception error = null;
                while (state != 3)
                {
                    try
                    {
                        if (state != 0)
                        {
                            state = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
                        }
                        state = 3;
                        current = null;
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                }
                if (error != null)
                {
                    throw error;
                }
            }

            public override bool CheckClose
            {
                get
                {
                    switch (state)
                    {
                        case 0:
                        case 3:
                            return false;
                        default:
                            return true;
                    }
                }
            }

            public override JsonValue LastGenerated
            {
                get { return current; }
            }

            public override IEnumerator<JsonValue> GetFreshEnumerator()
            {
                // Keeps the same secrets and restarts at state 0, so RedirectUris is enumerated
                // afresh each time.
                return new UriStringSequence(secrets, null, null, 0, null);
            }
        }
    }
}
