// Replacement for TwitPic's upload API (POST /1/upload.xml, multipart, with the API key and the user's Twitter
// OAuth tokens), on 127.0.0.1: it keeps each upload and serves its picture at the URL it answers with. A request
// without the key or the OAuth token gets 401 and an error in TwitPic's XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace ServerReplacements
{
    /// <summary>
    /// Unlike TwitPic, which checks the tokens with Twitter, this server accepts any upload whose
    /// key and OAuth fields are all present and not empty.
    /// </summary>
    public class TwitPicUploadRecord
    {
        public string Id { get; internal set; }
        public IDictionary<string, string> Fields { get; internal set; }
        public byte[] Media { get; internal set; }
    }

    public sealed class TwitPicServer : LocalServer
    {
        private static readonly Encoding Latin1 = Encoding.Latin1;
        private readonly List<TwitPicUploadRecord> uploads = new List<TwitPicUploadRecord>();

        public string UploadUrl
        {
            get { return BaseUrl + "1/upload.xml"; }
        }

        public IList<TwitPicUploadRecord> Uploads
        {
            get { lock (uploads) return uploads.ToList(); }
        }

        protected override void Handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            if (context.Request.HttpMethod == "POST" && path == "/1/upload.xml")
            {
                Upload(context);
                return;
            }
            TwitPicUploadRecord found;
            lock (uploads) found = uploads.FirstOrDefault(u => "/" + u.Id == path);
            if (found == null) Answer(context, 404, "text/plain", Latin1.GetBytes("not found"));
            else Answer(context, 200, "image/jpeg", found.Media);
        }

        private void Upload(HttpListenerContext context)
        {
            var boundary = Regex.Match(context.Request.ContentType ?? "", "boundary=\"?([^\";]+)").Groups[1].Value;
            var parts = ParseMultipart(Latin1.GetString(ReadBody(context)), boundary);
            string media;
            if (!parts.TryGetValue("media", out media) || new[] { "key", "consumer_token", "consumer_secret", "oauth_token", "oauth_secret" }.Any(k => !parts.ContainsKey(k) || parts[k].Length == 0))
            {
                Answer(context, 401, "application/xml", Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<errors><error><code>401</code><message>Could not authenticate you.</message></error></errors>"));
                return;
            }
            var record = new TwitPicUploadRecord { Fields = parts, Media = Latin1.GetBytes(media) };
            lock (uploads)
            {
                record.Id = (uploads.Count + 1).ToString("x6");
                uploads.Add(record);
            }
            string message;
            parts.TryGetValue("message", out message);
            var xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<image><id>" + record.Id + "</id><text>" + SecurityElement.Escape(message ?? "") + "</text><url>" + BaseUrl + record.Id
                + "</url><size>" + record.Media.Length + "</size><type>jpg</type><timestamp>" + DateTime.UtcNow.ToString("R") + "</timestamp></image>";
            Answer(context, 200, "application/xml", Encoding.UTF8.GetBytes(xml));
        }

        /// <summary>
        /// The parts of a multipart body by their names, text in the charset its part names; lines may end in CRLF or LF.
        /// </summary>
        private static Dictionary<string, string> ParseMultipart(string body, string boundary)
        {
            var parts = new Dictionary<string, string>();
            foreach (var part in Regex.Split(body, "\r?\n?--" + Regex.Escape(boundary)))
            {
                var split = Regex.Match(part, "\r?\n\r?\n");
                if (!split.Success) continue;
                var head = part.Substring(0, split.Index);
                var name = Regex.Match(head, "name=\"([^\"]*)\"");
                if (!name.Success) continue;
                var value = part.Substring(split.Index + split.Length);
                parts[name.Groups[1].Value] = Regex.IsMatch(head, "charset=\"?utf-8", RegexOptions.IgnoreCase) ? Encoding.UTF8.GetString(Latin1.GetBytes(value)) : value;
            }
            return parts;
        }
    }
}
