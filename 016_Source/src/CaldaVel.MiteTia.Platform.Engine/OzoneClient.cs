using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Settings of the <see cref="OzoneClient"/> (configuration nodes <c>platformEngine/ozone/*</c>).
    /// </summary>
    public sealed class OzoneClientSettings : IOzoneClientSettings
    {
        public bool Enabled { get; set; }
        public TimeSpan Timeout { get; set; }
        public string ApiEndpoint { get; set; }
        public int ApiVersion { get; set; }
        public X509Certificate2 ClientCertificate { get; set; }
        public string ClientId { get; set; }
    }

    /// <summary>
    /// Client of the Ozone chip-integrity service: sends the chip's EF.SOD with the document's MRZ and expiry date
    /// and keeps the service's verdict for <see cref="OzoneAuthenticator"/>. When disabled it answers Skipped
    /// without calling the service.
    /// </summary>
    public sealed class OzoneClient : IOzoneClient
    {
        /// <summary>
        /// This may be null; Authenticate then treats the client as disabled.
        /// </summary>
        private readonly IOzoneClientSettings m_Settings;

        public OzoneClient(IOzoneClientSettings settings)
        {
            m_Settings = settings;
        }

        /// <summary>
        /// The verdict of the last <see cref="Authenticate"/>; null before the first.
        /// </summary>
        public IOzoneClientResponse Result { get; private set; }

        /// <summary>
        /// Asks the service whether the chip data is authentic: POST <c>{ApiEndpoint}/v{ApiVersion}/authenticate</c>
        /// with a JSON body (expirationDate, mrz, sod in base 64), answered by a JSON body (valid, reason).
        /// </summary>
        public void Authenticate(DateTime expirationDate, string mrz, byte[] sod)
        {
            // The watch starts before the early exits, so skipped results also carry an elapsed
            // time.
            Stopwatch watch = Stopwatch.StartNew();
            // Every path assigns Result, so a skipped call replaces any verdict left from an
            // earlier document instead of leaving it in place.
            if (m_Settings == null || !m_Settings.Enabled || string.IsNullOrEmpty(m_Settings.ApiEndpoint))
            {
                Result = new Response(false, OzoneResult.Skipped, "disabled", watch.Elapsed);
                return;
            }
            if (sod == null || sod.Length == 0)
            {
                Result = new Response(false, OzoneResult.Skipped, "no EF.SOD", watch.Elapsed);
                return;
            }

            try
            {
                // Trimming the slash makes an endpoint with or without a trailing '/' give the
                // same URL, for example ".../v2/authenticate" for version 2.
                Uri uri = new Uri(string.Format(CultureInfo.InvariantCulture, "{0}/v{1}/authenticate", m_Settings.ApiEndpoint.TrimEnd('/'), m_Settings.ApiVersion));
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "POST";
                request.ContentType = "application/json";
                // Timeout is in whole milliseconds. ReadWriteTimeout gets the same value, so
                // writing the body and reading the reply are bounded as well as the wait for a
                // response.
                request.Timeout = (int)m_Settings.Timeout.TotalMilliseconds;
                request.ReadWriteTimeout = request.Timeout;
                if (!string.IsNullOrEmpty(m_Settings.ClientId))
                {
                    request.Headers["X-Client-Id"] = m_Settings.ClientId;
                }
                if (m_Settings.ClientCertificate != null)
                {
                    request.ClientCertificates.Add(m_Settings.ClientCertificate);
                }

                // DateTime.MinValue means no expiry date. The property is then null, and
                // EmitDefaultValue = false leaves it out of the JSON, as it does for a null MRZ.
                OzoneRequest body = new OzoneRequest
                {
                    ExpirationDate = expirationDate == DateTime.MinValue ? null : expirationDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    Mrz = mrz,
                    Sod = Convert.ToBase64String(sod)
                };
                // HttpWebRequest needs the body written and the stream closed before GetResponse
                // is called.
                using (Stream stream = request.GetRequestStream())
                {
                    new DataContractJsonSerializer(typeof(OzoneRequest)).WriteObject(stream, body);
                }

                OzoneReply reply;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    reply = (OzoneReply)new DataContractJsonSerializer(typeof(OzoneReply)).ReadObject(stream);
                }

                OzoneResult reason;
                // The reason text is matched case-insensitively. Missing or unrecognised text
                // becomes Unknown, while the raw text is kept in RawReason.
                if (!Enum.TryParse(reply.Reason ?? string.Empty, true, out reason))
                {
                    reason = OzoneResult.Unknown;
                }
                Result = new Response(reply.Valid, reason, reply.Reason, watch.Elapsed);
            }
            catch (Exception ex) when (ex is WebException || ex is IOException || ex is SerializationException || ex is UriFormatException)
            {
                Log.Warning("OzoneClient: authentication request failed: {0}", ex.Message);
                Result = new Response(false, OzoneResult.Unknown, ex.Message, watch.Elapsed);
            }
            // Result is set on every path that reaches this line.
            Log.Debug("OzoneClient: valid={0}, reason={1}, elapsed={2}", Result.Valid, Result.Reason, Result.Elapsed);
        }

        private sealed class Response : IOzoneClientResponse
        {
            public Response(bool valid, OzoneResult reason, string rawReason, TimeSpan elapsed)
            {
                Valid = valid;
                Reason = reason;
                RawReason = rawReason;
                Elapsed = elapsed;
            }

            public bool Valid { get; private set; }
            public OzoneResult Reason { get; private set; }
            public TimeSpan Elapsed { get; private set; }
            public string RawReason { get; private set; }
        }

        [DataContract]
        private sealed class OzoneRequest
        {
            [DataMember(Name = "expirationDate", EmitDefaultValue = false)]
            public string ExpirationDate { get; set; }

            [DataMember(Name = "mrz", EmitDefaultValue = false)]
            public string Mrz { get; set; }

            /// <summary>
            /// The SOD is always sent; the other two members are omitted when null.
            /// </summary>
            [DataMember(Name = "sod")]
            public string Sod { get; set; }
        }

        [DataContract]
        private sealed class OzoneReply
        {
            /// <summary>
            /// A reply without "valid" deserialises to false.
            /// </summary>
            [DataMember(Name = "valid")]
            public bool Valid { get; set; }

            [DataMember(Name = "reason")]
            public string Reason { get; set; }
        }
    }
}
