/*
 * Serves a localhost-only HTTP API for one GUID-keyed session: starting and ending it, listing
 * readers, triggering document scans, returning the current document as JSON, starting and
 * stopping a service, and reading or writing two per-session correction settings. Nearly every
 * action follows one path: refuse non-local callers with 403, refuse with 503 while the busy flag
 * is set, raise the flag, delegate to the static SessionManager, turn its exceptions into status
 * codes, and clear the flag in a finally block. The busy flag is the only state the controller
 * holds itself. Session data stays behind SessionManager and is reached through the GUID in the
 * route.
 */
using CaldaVel.MiteTia.Platform.SDK;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.DeviceScanUtilities;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Microsoft.Owin;
using System;
using System.Diagnostics;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Net.Http;
using System.Net;
using System.Text.Json;
using System.Web;
using System.Text;

namespace SentinelWebService
{
    /// <summary>
    /// CORS headers allow any origin, header and method, so pages in a browser may send requests
    /// here. Every action below still answers 403 to a request that IsLocal does not report as
    /// local, so CORS widens only who may attempt a call.
    /// </summary>
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class SessionController : ApiController
    {
        /// <summary>
        /// Indicates that SentinelRestService is currently busy. POST documents requests will be rejected a "Busy response is returned 
        /// </summary>
        private long busy;

        /// <summary>
        /// Atomic operation to avoid race conditions 
        /// </summary>
        private bool isbusy
        {
            // Interlocked.Read reads the 64-bit value in one step, so a reader never sees a
            // half-written long, even in a 32-bit process. Only the value 1 counts as busy; 0 or
            // any other value reads as not busy.
            get { return System.Threading.Interlocked.Read(ref busy) == 1; }
            // Convert.ToInt64 maps true to 1 and false to 0, and Exchange stores the result
            // atomically. The previous value that Exchange returns is discarded, so setting the
            // flag does not report whether it was already set.
            set { System.Threading.Interlocked.Exchange(ref busy, Convert.ToInt64(value)); }
        }

        /// <summary>
        /// The {guid:Guid} constraint means a path segment that does not parse as a GUID never
        /// reaches this action. Unlike the other actions, Post does not check the busy flag before
        /// it starts a session.
        /// </summary>
        [HttpPost, Route("sentinel/v1/session/{guid:Guid}")]
        public HttpResponseMessage Post([FromUri]Guid guid)
        {
            // The outer try turns any exception the inner catches do not handle into a 500
            // response. Its finally clears the busy flag on every exit. This includes the early
            // 403 return, which never raised the flag.
            try
            {
                Log.Info("Enter POST Session operation with GUID {0} parameter", guid.ToString());
                // A remote caller gets 403 with the reason phrase below, and SessionManager is
                // never reached.
                if (!Request.IsLocal())
                {
                    Log.Error("Request arrives from an unauthorized origin");
                    return new HttpResponseMessage(HttpStatusCode.Forbidden)
                    {
                        Content = new StringContent("Request arrives from an unauthorized origin"),
                        ReasonPhrase = "MiteTia Sentinel REST API handles requests from localhost only"
                    };
                }

                // The inner try separates the two expected outcomes of SessionManager.Start from
                // other failures, which fall through to the outer catch.
                try
                {
                    isbusy = true; 
                    // The request's OWIN context is handed to SessionManager together with the
                    // GUID. After a normal return, control leaves both try blocks and reaches the
                    // 201 Created return at the end.
                    var context = Request.GetOwinContext();
                    SessionManager.Start(guid, context);
                }
                catch (InvalidOperationException ex)
                {
                    // An InvalidOperationException from Start is reported as an already existing
                    // session. The caller gets 405 Method Not Allowed, and the body states that
                    // only one session is supported.
                    Log.Error(ex, "Exception - POST Session operation failed. Session already exists GUID {0} ", guid.ToString());
                    Log.Flush();

                    return new HttpResponseMessage(HttpStatusCode.MethodNotAllowed)
                    {
                        Content = new StringContent("Session already exists. MiteTia Sentinel REST API service supports only one session"),
                        ReasonPhrase = "New sesion cannot be started. Active session already exists"
                    };

                }
                catch (ArgumentException)
                {
                    // An ArgumentException from Start is answered with 200 OK instead of 201
                    // Created, and no error is logged. ArgumentNullException derives from
                    // ArgumentException, so it is also answered here. A caller can tell this
                    // outcome from a fresh start only by the status code.
                    Log.Flush();
                    return new HttpResponseMessage(HttpStatusCode.OK);
                }

            }
            // for other internal exceptions
            catch (Exception e)
            {
                // Any other exception becomes 500 Internal Server Error. This covers exceptions
                // from Start and from the logging or locality steps earlier in the outer try.
                Log.Error(e, "Exception - MiteTia Sentinel REST API start session failed");
                Log.Flush();
                return new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent($"Error occured: {e.Data}"),
                    ReasonPhrase = "Exception occured"
                };
            }
            finally
            {
                // Runs after each return inside the try, so the flag is cleared whether the
                // session started, already existed or failed.
                isbusy = false; 
            }

            // Reached only when Start returned normally.
            return new HttpResponseMessage(HttpStatusCode.Created);


        }


        /// <summary>
        /// DELETE ends the session named by the GUID. It returns 200 on success, 404 for an
        /// ArgumentException (or a subclass such as ArgumentNullException) and 500 for an
        /// InvalidOperationException.
        /// </summary>
        [HttpDelete, Route("sentinel/v1/session/{guid:Guid}")]
        public HttpResponseMessage Delete([FromUri]Guid guid)
        {
            // Requests should be handled from localhost only
            if (!Request.IsLocal())
            {
                Log.Error("Request arrives from an unauthorized origin");
                return new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent("Request arrives from an unauthorized origin"),
                    ReasonPhrase = "MiteTia Sentinel REST API handles requests from localhost only"
                };
            }
            
            // The server is currently busy
            if (isbusy)
            {
                // The busy check comes after the locality check, so a remote caller always gets
                // 403, even while the service is busy. The rejection returns before the try, so no
                // finally runs here and a flag raised by another call stays set.
                Log.Error("SentinelWebService is currently busy");
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                {
                    Content = new StringContent("Server is busy"),
                    ReasonPhrase = "MiteTia Sentinel REST API is currently busy. Try again later"
                };
            }

            try
            {
                // The flag is raised inside the try, so the finally below clears it however
                // SessionManager.Stop exits.
                isbusy = true;
                Log.Info("Enter DELETE Session operation with GUID {0}", guid);
                // Stop receives only the GUID. The catches below translate its failures into
                // responses; an exception of any other type leaves the action without a response
                // built here.
                SessionManager.Stop(guid);
                Log.Info("DELETE Session operation with GUID {0} succeeded and returned 200 code", guid);
            }

            catch (ArgumentException ex)
            {
                // The body echoes the requested GUID. For example, a DELETE for a GUID that is not
                // the active one returns 404 with "Unfamiliar GUID" followed by that GUID.
                Log.Error(ex, "Exception - DELETE Session operation failed. return 404 code. Unfamiliar GUID {0}", guid);
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent($"Unfamiliar GUID {guid}"),
                    ReasonPhrase = "GUID is different from the current session GUID"
                };

            }
            catch (InvalidOperationException e)
            {
                // This path copies e.Message into the body, so the wording chosen inside
                // SessionManager reaches the client after "Operation failed ".
                Log.Error(e, "Exception - DELETE Session operation failed. return 500 code. Unfamiliar GUID: {0}", guid.ToString());
                return new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent("Operation failed "+e.Message),
                    ReasonPhrase = $"Operaion failed"
                };
            }
            finally
            {
                isbusy = false; 
            }

            // Reached only when Stop returned normally and no catch returned.
            return new HttpResponseMessage(HttpStatusCode.OK);  
        }

        /// <summary>
        /// Get a list of MiteTia enabled readers.
        /// </summary>
        /// <param name="guid">unique communication ID</param>
        /// <param name="readerName">reader's name including wildcards (* and ?)</param>
        /// <returns>
        /// return OK (200) and a list of readers
        /// returns invalid argument (404) if guid is different from session guid 
        /// retrun  forbidden (403) If connection to the REST API is not on localhost
        /// </returns>
        [HttpGet, Route("sentinel/v1/session/{guid:Guid}/readers/")]
        public HttpResponseMessage Readers([FromUri]Guid guid, string readerName)
        {
            // Readers filters by readerName, which the documentation says may contain * and ?
            // wildcards. It answers 200 with a JSON ReaderInfo, 400 for a rejected name and 404
            // for GUID problems.
            if (!Request.IsLocal())
            {
                Log.Error("Request arrives from an unauthorized origin");
                return new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent("Request arrives from an unauthorized origin"),
                    ReasonPhrase = "MiteTia Sentinel REST API handles requests from localhost only"
                };
            }

            if (isbusy)
            {
                Log.Error("SentinelWebService is currently busy");
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                {
                    Content = new StringContent("Server is busy"),
                    ReasonPhrase = "MiteTia Sentinel REST API is currently busy. Try again later"
                };
            }

            // The flag is raised before the try, and the finally clears it once GetReaders returns
            // or throws.
            isbusy = true;
            // readerName is URL-encoded only for this log line; for example, "Reader 1" is logged
            // as "Reader+1". GetReaders receives the raw string.
            Log.Info("GET Readers(GUID) GUID: {0} readerId: {1}", guid.ToString(), HttpUtility.UrlEncode(readerName));

            // Declared outside the try because it is read after the finally. As an out argument,
            // it is definitely assigned whenever GetReaders returns normally, which is the only
            // way control reaches the serialization below.
            ReaderInfo readerInfo;
            try
            {
                // GetReaders fills readerInfo through the out parameter. Each exception type
                // caught below produces its own response.
                SessionManager.GetReaders(guid, readerName, out readerInfo);

            }
            catch (MiteTiaException e)
            {
                // A MiteTiaException is reported as an illegal reader name with 400 Bad Request.
                // The reason phrase says the name cannot be empty.
                Log.Error(e, "Exception - GET readers operation failed");
                return new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent("Illegal reader name parameter"),
                    ReasonPhrase = "reader name cannot be an empty string"
                };
            }

            catch (ArgumentNullException e)
            {
                // ArgumentNullException must be caught before ArgumentException because it derives
                // from it; in the reverse order the compiler rejects the more specific catch as
                // unreachable. Both return 404, but this one says no session was found for the
                // GUID, while the next says the GUID differs from the current session.
                Log.Error(e, "Exception - GET readers operation failed. Return 404 ");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent($"Failed to get session for GUID {guid.ToString()}"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            catch (ArgumentException e)
            {
                Log.Error(e, "Exception - GET readers operation failed. Return 404");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent("GUID is different from the current session Guid"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            finally
            {
                // Clearing the flag here means serialization of the result happens after the busy
                // window has closed.
                isbusy = false; 
            }

            // System.Text.Json with default options writes only public properties and keeps their
            // C# casing, so the JSON names match ReaderInfo's property names exactly.
            var json = System.Text.Json.JsonSerializer.Serialize(readerInfo);
            // The content type is set explicitly to application/json with UTF-8. The plain
            // StringContent constructor would label the body as text/plain.
            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };
        }

        /// <summary>
        /// Initiate document (passport/ website/ checkpoint) scan on current session with unknown document indication
        /// </summary>
        /// <param name="guid">unique communication ID</param>
        /// <param name="unknown"> should be set to false</param>
        /// <returns></returns>
        [HttpPost, Route("sentinel/v1/session/{guid:Guid}/document/trigger")]
        public HttpResponseMessage Document(Guid guid, [FromUri] bool unknown, [FromUri] string fileName = "")
        {
            if (!Request.IsLocal())
            {
                Log.Error("Request arrives from an unauthorized origin");
                return new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent("Request arrives from an unauthorized origin"),
                    ReasonPhrase = "MiteTia Sentinel REST API handles requests from localhost only"
                };
            }

            if (isbusy)
            {
                Log.Error("SentinelWebService is currently busy");
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                {
                    Content = new StringContent("Server is busy"),
                    ReasonPhrase = "MiteTia Sentinel REST API is currently busy. Try again later"
                };
            }

            try
            {
                isbusy = true;
                Log.Info("POST Document(GUID) GUID: {0} unknown: {1} fileName: {2}", guid, unknown, fileName);

                // There are three branches. unknown=true always calls ScanUnknownDocument and
                // ignores fileName. Otherwise, a missing or empty fileName calls
                // TriggerNewDocument, and any other value is passed on. For example,
                // unknown=false&fileName=a.json calls TriggerNewDocumentFromSample(guid,
                // "a.json").
                if (unknown)
                {
                    SessionManager.ScanUnknownDocument(guid);
                }
                else
                {
                    if (string.IsNullOrEmpty(fileName))
                    {
                        SessionManager.TriggerNewDocument(guid);
                    }
                    else
                    {
                        SessionManager.TriggerNewDocumentFromSample(guid, fileName);
                    }
                }
                // Returning from inside the try still runs the finally, so the flag is cleared and
                // the "Finished" debug line is written on success as well.
                return new HttpResponseMessage(HttpStatusCode.Created);
            }
            catch (ArgumentNullException e)
            {
                // Must precede the ArgumentException catch, which would otherwise absorb this
                // subclass. This path reports that no session exists for the GUID.
                Log.Error(e, "Exception - POST Document operation failed. Return 404");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent($"Failed to get session for GUID {guid.ToString()}"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            catch (ArgumentException e)
            {
                // Unlike most actions, this one puts e.Message in the body, so the caller sees the
                // exact text SessionManager produced. Exceptions of other types are not caught and
                // leave the action after the finally runs.
                Log.Error(e, "Exception - POST Document operation failed. Return 404 ");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent(e.Message),
                    ReasonPhrase = "Illegal Parameter"
                };

            }
            finally
            {
                isbusy = false;
                // Written on every exit once the try has started: after 201, after either 404, and
                // before an uncaught exception propagates.
                Log.Debug("Finished POST Document(GUID) GUID: {0} unknown: {1} ", guid, unknown);
            }
        }


        /// <summary>
        /// Returns the session's current document as JSON. A null document gives 200 with an empty
        /// body, and a SessionManager InvalidOperationException gives 503.
        /// </summary>
        [HttpGet, Route("sentinel/v1/session/{guid:Guid}/document")]
        public HttpResponseMessage CurrentDocument(Guid guid)
        {
            // Each early return in this action builds the response first and writes a "Finished"
            // debug line before returning it, so every outcome leaves a closing log entry.
            if (!Request.IsLocal())
            {
                Log.Error("Request arrives from an unauthorized origin");
                var response = new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent("Request arrived from an unauthorized origin"),
                    ReasonPhrase = "MiteTia Sentinel REST API handles requests from localhost only"
                };

                Log.Debug("Finished GET Document(GUID) GUID: {0}. Operation failed. Request arrived from an unauthorized origin", guid);
                return response; 
            }

            if (isbusy)
            {
                Log.Error("SentinelWebService is currently busy");
                var respons = new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                {
                    Content = new StringContent("Server is busy"),
                    ReasonPhrase = "MiteTia Sentinel REST API is currently busy. Try again later"
                };

                Log.Debug("Finished GET Document(GUID) GUID: {0}. Operation failed. SentinelWebService is currently busy", guid);
                return respons;
            }

            // The flag is raised outside the try. The finally below clears it once CurrentDocument
            // returns or throws with a caught type.
            isbusy = true;

            CaldaVel.MiteTia.SDK.TransactionDocument.Document document; 
            try
            {
                Log.Info("GET current Document(GUID) GUID: {0} ", guid);
                // The out document may legitimately be null, and that case is handled after the
                // finally rather than as an error.
                SessionManager.CurrentDocument(guid, out document);

            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException is reported as 503, the same status as the
                // controller's own busy rejection, but with a reason phrase naming DAPService. A
                // client can therefore retry on 503 whichever side was busy.
                Log.Debug("DAPService is currently busy. Please try later");
                var response = new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                {
                    Content = new StringContent("Server is busy"),
                    ReasonPhrase = "DAPService is currently busy. Try again later"
                };

                Log.Debug("Finished GET Document(GUID) GUID: {0}. Operation failed. DAPService is currently busy", guid);
                return response;
            }
            catch (ArgumentNullException e)
            {
                // Ordered before ArgumentException for the same subclass reason as in the other
                // actions. Both paths answer 404 and differ only in body text.
                Log.Error(e, "Exception - GET current Document operation failed. Return 404");
                var response = new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent($"Failed to get session for GUID {guid.ToString()}"),
                    ReasonPhrase = "Illegal GUID"
                };

                Log.Debug("Finished GET Document(GUID) GUID: {0}. Operation failed. Failed to get session for GUID", guid);
                return response;
            }
            catch (ArgumentException e)
            {
                Log.Error(e, "Exception - GET current Document operation failed. Return 404");
                var response = new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent("GUID is different from the current session Guid"),
                    ReasonPhrase = "Illegal GUID"
                };

                Log.Debug("Finished GET Document(GUID) GUID: {0}. Operation failed. GUID is different from the current session Guid", guid);
                return response;
            }
            finally
            {
                isbusy = false;
            }


            // A normal return with no document yields 200 with no content. Callers must therefore
            // treat an empty 200 body as "no document" rather than as an error.
            if (document == null)
            {
                Log.Debug("Finished GET Document(GUID) GUID: {0}. CurrentDocument is NULL", guid);
                return new HttpResponseMessage(HttpStatusCode.OK);
            }


            // DocumentWriter turns the document into JSON text; the true argument is passed
            // unchanged. Serialization runs after the busy flag is cleared, so a slow write does
            // not make other actions answer 503.
            var json = DocumentWriter.Write(document, true);
            Log.Debug("Finished successfully GET Document(GUID) GUID: {0} ", guid);

            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };
        }
        /// <summary>
        /// Initiate document (passport/ website/ checkpoint) scan on target device
        /// </summary>
        /// <param name="guid">unique communication ID</param>
        /// <param name="readerName">MiteTia enabled device</param>
        /// <param name="unknown">should be set to false</param>
        /// <returns></returns>
        [HttpPost, Route("sentinel/v1/session/{guid:Guid}/readers/trigger")]
        public HttpResponseMessage ScanReader(Guid guid, [FromUri] string readerName, [FromUri] bool unknown)
        {
            // ScanReader targets one named device. It returns 201 after the trigger call, 404 for
            // argument exceptions and 500 for any other exception.
            if (!Request.IsLocal())
            {
                Log.Error("Request arrives from an unauthorized origin");
                return new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent("Request arrives from an unauthorized origin"),
                    ReasonPhrase = "MiteTia Sentinel REST API handles requests from localhost only"
                };
            }

            // The server is currently busy
            if (isbusy)
            {
                Log.Error("SentinelWebService is currently busy");
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                {
                    Content = new StringContent("Server is busy"),
                    ReasonPhrase = "MiteTia Sentinel REST API is currently busy. Try again later"
                };
            }

            try
            {
                isbusy = true;
                // readerName is URL-encoded only in the log line, as in Readers; the scan calls
                // receive it unchanged.
                Log.Info("POST Readers(GUID) GUID: {0} unknown: {1} readerName: {2}", guid, unknown, HttpUtility.UrlEncode(readerName));


                // unknown chooses between ScanUnknownDocumentOnDevice and
                // TriggerNewDocumentOnDevice. Both receive the same GUID and readerName.
                if (unknown)
                {
                    SessionManager.ScanUnknownDocumentOnDevice(guid, readerName);
                }
                else
                {
                    SessionManager.TriggerNewDocumentOnDevice(guid, readerName);
                }
            }
            catch (ArgumentNullException e)
            {
                // Caught before ArgumentException because it is a subclass; it reports a missing
                // session for the GUID with 404.
                Log.Error(e, "Exception - POST Readers(GUID) operation failed. Return 404");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent($"Failed to get session for GUID {guid}"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            catch (ArgumentException e)
            {
                Log.Error(e, "Exception - POST Readers(GUID) operation failed. Return 404");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent("GUID is different from the current session Guid"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            catch (Exception e)
            {
                // The catch-all comes last, so both argument exceptions keep their 404 mapping,
                // and every other failure becomes 500 with the exception message as the reason
                // phrase.
                Log.Error(e, "Exception - POST Readers(GUID) operation failed. Return 500");
                return new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(e.Data.ToString()),
                    ReasonPhrase = e.Message
                };
            }
            finally
            {
                isbusy = false;
            }

            // Reached only when the selected scan call returned normally.
            return new HttpResponseMessage(HttpStatusCode.Created);
        }

        /// <summary>
        /// Start Asure ID DAP service 
        /// </summary>
        /// <param name="guid">unique communication ID</param>
        /// <returns></returns>
        [HttpPost, Route("sentinel/v1/session/{guid:Guid}/startservice")]

        public HttpResponseMessage StartDAPService(Guid guid)
        {

            // StartDAPService answers 201 after SessionManager.StartService returns, and 404 for
            // either argument exception. Other exception types are not caught here.
            if (!Request.IsLocal())
            {
                Log.Error("Request arrives from an unauthorized origin");
                return new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent("Request arrives from an unauthorized origin"),
                    ReasonPhrase = "MiteTia Sentinel REST API handles requests from localhost only"
                };
            }
            if (isbusy)
            {
                Log.Error("SentinelWebService is currently busy");
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                {
                    Content = new StringContent("Server is busy"),
                    ReasonPhrase = "MiteTia Sentinel REST API is currently busy. Try again later"
                };
            }
            try
            {
                // Raised inside the try so the finally clears it on every exit from the call.
                isbusy = true;
                Log.Info("POST StartService GUID: {0} ", guid);
                SessionManager.StartService(guid);
            }
            catch (ArgumentNullException e)
            {
                // Both argument catches answer 404 and differ only in body text: a missing session
                // here, a mismatched GUID in the next.
                Log.Error(e, "Exception - POST StartService(GUID) operation failed. Return 500");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent($"Failed to get session for GUID {guid.ToString()}"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            catch (ArgumentException e)
            {
                Log.Error(e, "Exception - POST StartService(GUID) operation failed. Return 500");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent("GUID is different from the current session Guid"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            finally
            {
                isbusy = false;
            }

            // Reached only when StartService returned normally.
            return new HttpResponseMessage(HttpStatusCode.Created);

        }

        /// <summary>
        /// Stop Asure ID DAP service 
        /// </summary>
        /// <param name="guid">unique communication ID</param>
        /// <returns></returns>
        [HttpPost, Route("sentinel/v1/session/{guid:Guid}/stopservice")]

        public HttpResponseMessage StopDAPService(Guid guid)
        {
            // StopDAPService mirrors StartDAPService: 201 after SessionManager.StopService
            // returns, and 404 for either argument exception.
            if (!Request.IsLocal())
            {
                Log.Error("Request arrives from an unauthorized origin");
                return new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent("Request arrives from an unauthorized origin"),
                    ReasonPhrase = "MiteTia Sentinel REST API handles requests from localhost only"
                };
            }
            if (isbusy)
            {
                Log.Error("SentinelWebService is currently busy");
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                {
                    Content = new StringContent("Server is busy"),
                    ReasonPhrase = "MiteTia Sentinel REST API is currently busy. Try again later"
                };
            }

            try
            {
                isbusy = true;
                Log.Info("POST StopService GUID: {0} ", guid);
                // Only the GUID is passed; the outcome is carried by the return or by the
                // exception types caught below.
                SessionManager.StopService(guid);


            }
            catch (ArgumentNullException e)
            {
                ValidationUtils.GetSafeString(e.ToString());
                Log.Error(e, "Exception - POST StopService(GUID) operation failed. Return 500");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent($"Failed to get session for GUID {guid.ToString()}"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            catch (ArgumentException e)
            {
                // A plain ArgumentException is reported as a GUID that differs from the current
                // session, with 404.
                Log.Error(e, "Exception - POST StopService(GUID) operation failed. Return 500");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent("GUID is different from the current session Guid"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            finally
            {
                isbusy = false;
            }

            // Reached only when StopService returned normally.
            return new HttpResponseMessage(HttpStatusCode.Created);

        }

        /// <summary>
        /// Allow current session to automatically transform MRZ and Inspection System Optical Code to the normal Orientation in situation when it is read upside-down
        /// default value for the session is false.
        /// </summary>
        /// <param name="guid">unique communication ID</param>
        /// <param name="orientationCorrection">parameter has to be true or false
        /// true - allow orientation correction transformation
        /// false - do not apply orientation correction transformation </param>
        /// <returns></returns>
        [HttpPut, Route("sentinel/v1/session/{guid:Guid}/settings/orientation-correction/{orientationCorrection:bool}")]
        public HttpResponseMessage OrientationCorrection(Guid guid, [FromUri] bool orientationCorrection)
        {
            // The {orientationCorrection:bool} constraint lets only path values that parse as a
            // boolean reach this action, for example .../orientation-correction/true. Any other
            // value does not match the route.
            if (!Request.IsLocal())
            {
                Log.Error("Request arrives from an unauthorized origin");
                return new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent("Request arrives from an unauthorized origin"),
                    ReasonPhrase = "MiteTia Sentinel REST API handles requests from localhost only"
                };
            }
            if (isbusy)
            {
                Log.Error("SentinelWebService is currently busy");
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                {
                    Content = new StringContent("Server is busy"),
                    ReasonPhrase = "MiteTia Sentinel REST API is currently busy. Try again later"
                };
            }
            try
            {
                // The value is stored per session by SessionManager. Nothing is logged before the
                // call; the debug line is written only after success.
                SessionManager.SetOrienteationCorrectionSessionProperty(guid, orientationCorrection);


            }
            catch (ArgumentNullException e)
            {
                // A missing session for the GUID gives 404. The subclass is caught before
                // ArgumentException as elsewhere.
                Log.Error(e, "Exception - Set session OrientationCorrection operation failed. Return 404");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent($"Failed to get session for GUID {guid.ToString()}"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            catch (ArgumentException e)
            {
                Log.Error(e, "Exception - Set session OrientationCorrection operation failed. Return 404 ");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent("GUID is different from the current session Guid"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            finally
            {
                isbusy = false;
            }

            // Reached only when the setter returned without an exception.
            Log.Debug("Finished PUT Session(GUID) GUID: {0} OrientationCorrection: {1}", guid, orientationCorrection);
            return new HttpResponseMessage(HttpStatusCode.OK);

        }
        /// <summary>
        /// Get session current sate for Orientation correction
        /// </summary>
        /// <param name="guid">unique communication ID</param>
        /// <returns></returns>
        [HttpGet, Route("sentinel/v1/session/{guid:Guid}/settings/orientation-correction")]
        public HttpResponseMessage OrientationCorrection(Guid guid)
        {
            // The GET overload shares the route prefix with the PUT above, but it is selected by
            // the HTTP method and by the absent boolean segment.
            if (!Request.IsLocal())
            {
                Log.Error("Request arrives from an unauthorized origin");
                return new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent("Request arrives from an unauthorized origin"),
                    ReasonPhrase = "MiteTia Sentinel REST API handles requests from localhost only"
                };
            }
            if (isbusy)
            {
                Log.Error("SentinelWebService is currently busy");
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                {
                    Content = new StringContent("Server is busy"),
                    ReasonPhrase = "MiteTia Sentinel REST API is currently busy. Try again later"
                };
            }
            try
            {
                // The body is built by hand around the serialized value. For a result of true it
                // reads {"OrientationCorrection": true}. Without a media type argument,
                // StringContent labels it text/plain rather than application/json.
                var result = SessionManager.GetOrienteationCorrectionSessionProperty(guid);
                Log.Debug("Finished GET Session(GUID) GUID: {0} OrientationCorrection: {1} ", guid, result);
                return new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent("{\"OrientationCorrection\": " + System.Text.Json.JsonSerializer.Serialize(result) + "}"),
                    ReasonPhrase = "OK"
                };
            }
            catch (ArgumentNullException e)
            {
                Log.Error(e, "Exception - GET session OrientationCorrection operation failed. Return 404");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent($"Failed to get session for GUID {guid.ToString()}"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            catch (ArgumentException e)
            {
                Log.Error(e, "Exception - GET session OrientationCorrection operation failed. Return 404 ");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent("GUID is different from the current session Guid"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            finally
            {
                // Runs after the return inside the try, so the flag is cleared after the response
                // object is built.
                isbusy = false;
            }


        }

        /// <summary>
        /// Allow current session to automatically transform the Document genuin location to corner orientation (Top-Left) in situation when it is presented upside-down to the scanner.
        /// default value for the session is false.
        /// </summary>
        /// <param name="guid">unique communication ID</param>
        /// <param name="presentationCorrection">parameter has to be true or false
        /// true - allow orientation correction transformation
        /// false - do not apply orientation correction transformation </param>
        /// <returns></returns>
        [HttpPut, Route("sentinel/v1/session/{guid:Guid}/settings/presentation-correction/{presentationCorrection:bool}")]
        public HttpResponseMessage PresentationCorrection(Guid guid, [FromUri] bool presentationCorrection)
        {
            // PresentationCorrection follows the same pattern as OrientationCorrection: the
            // route's bool segment carries the value, and only parseable booleans match.
            if (!Request.IsLocal())
            {
                Log.Error("Request arrives from an unauthorized origin");
                return new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent("Request arrives from an unauthorized origin"),
                    ReasonPhrase = "MiteTia Sentinel REST API handles requests from localhost only"
                };
            }
            if (isbusy)
            {
                Log.Error("SentinelWebService is currently busy");
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                {
                    Content = new StringContent("Server is busy"),
                    ReasonPhrase = "MiteTia Sentinel REST API is currently busy. Try again later"
                };
            }
            try
            {
                // On success the action returns 200 with no body from inside the try. The finally
                // still runs afterwards.
                SessionManager.SetPresentationCorrectionSessionProperty(guid, presentationCorrection);
                Log.Debug("Finished PUT Session(GUID) GUID: {0} Presentation Correction: {1}", guid, presentationCorrection);
                return new HttpResponseMessage(HttpStatusCode.OK);
            }
            catch (ArgumentNullException e)
            {
                // A missing session for the GUID gives 404. A mismatched GUID is handled by the
                // next catch.
                Log.Error(e, "Exception - PUT session PresentationCorrection operation failed. Return 404");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent($"Failed to get session for GUID {guid.ToString()}"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            catch (ArgumentException e)
            {
                Log.Error(e, "Exception - PUT session PresentationCorrection operation failed. Return 404 ");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent("GUID is different from the current session Guid"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            finally
            {
                isbusy = false;
            }


        }
        /// <summary>
        /// Ask current session state for Document presentation correction
        /// </summary>
        /// <param name="guid">unique communication ID</param>
        [HttpGet, Route("sentinel/v1/session/{guid:Guid}/settings/presentation-correction")]
        public HttpResponseMessage PresentationCorrection(Guid guid)
        {
            // The read counterpart of the PUT above. It returns the stored presentation-correction
            // value wrapped in a small JSON object.
            if (!Request.IsLocal())
            {
                Log.Error("Request arrives from an unauthorized origin");
                return new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent("Request arrives from an unauthorized origin"),
                    ReasonPhrase = "MiteTia Sentinel REST API handles requests from localhost only"
                };
            }
            if (isbusy)
            {
                Log.Error("SentinelWebService is currently busy");
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                {
                    Content = new StringContent("Server is busy"),
                    ReasonPhrase = "MiteTia Sentinel REST API is currently busy. Try again later"
                };
            }
            try
            {
                // The value comes straight from SessionManager for this GUID. Argument exceptions
                // from the lookup give 404.
                var result = SessionManager.GetPresentationCorrectionSessionProperty(guid);
                // The body is concatenated by hand. For a result of false it reads
                // {"PresentationCorrection": false }, with a space before the closing brace. No
                // reason phrase is set, so the default for 200 applies, and the content type is
                // text/plain.
                var respo = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent("{\"PresentationCorrection\": " + System.Text.Json.JsonSerializer.Serialize(result) + " }"),
                };

                Log.Debug("Finished GET session: {0} PresentationCorrection: {1}", guid, result);
                return respo;
            }
            catch (ArgumentNullException e)
            {
                Log.Error(e, "Exception - GET session PresentationCorrection operation failed. Return 404");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent($"Failed to get session for GUID {guid.ToString()}"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            catch (ArgumentException e)
            {
                Log.Error(e, "Exception - GET session PresentationCorrection operation failed. Return 404 ");
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent("GUID is different from the current session Guid"),
                    ReasonPhrase = "Illegal GUID"
                };
            }
            finally
            {
                // Cleared after the response has been built, on both the success and the 404
                // paths.
                isbusy = false;
            }


        }
    }
}
