/*
 * Uploads an image to TwitPic as a hand-built multipart/form-data POST and reports the outcome
 * through an ITwitPicUploadResult callback. Either UploadPhoto overload builds the body, converts
 * it to bytes and starts the request. The bytes, request and callback travel in an
 * AsyncTwitPicData through GetRequestStreamCallback, which writes the body and asks for the
 * response, and then GetResponseCallback, which reads the reply. RSPXMLParser turns the reply into
 * a TwitPicResponse, and the OK or error callback is raised through the UI dispatcher. Exceptions
 * caught along the way become a TwitPicResponse with Status false.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using LinqToTwitter;
using System.Windows;
using System.Xml.Linq;

namespace Tools
{
    public class TwitPicUpload
    {
        private const string TWITPIC_KEY = "YOUR_TWITPIC_API_KEY";
        private const string TWITPIC_UPLOAD_API_URL = "https://twitpic.com/api/upload";
        private const string TWITPIC_UPLOAD_AND_POST_API_URL = "https://twitpic.com/api/uploadAndPost";

        /// <summary>
        /// The address of TwitPic's upload with an OAuth sign-in
        /// </summary>
        public static string UploadUrl = "https://api.twitpic.com/1/upload.xml";

        public interface ITwitPicUploadResult
        {
            void OnTwitPicUploadOK(TwitPicResponse response);
            void OnTwitPicUploadError(TwitPicResponse response);
            void OnTwitPicUnauthorized();
        }

        /// <summary>
        /// Result of one upload: Status true means success with a media id and url, and false
        /// carries ErrorCode and ErrorMessage instead.
        /// </summary>
        public class TwitPicResponse
        {
            public readonly int StatusID;
            public readonly int UserID;
            public readonly string MediaID;
            public readonly string MediaUrl;
            public readonly string MiniImage;
            public readonly string ThumbImage;
            public readonly bool Status;
            public readonly int ErrorCode;
            public readonly string ErrorMessage;

            /// <summary>
            /// Full success, used when the reply has integer userid and statusid values. MiniImage
            /// and ThumbImage are the show paths with the media id appended, so id abc gives paths
            /// ending in /mini/abc and /thumb/abc.
            /// </summary>
            public TwitPicResponse(int statusid, int userid, string mediaid, string mediaurl)
            {
                StatusID = statusid;
                UserID = userid;
                MediaID = mediaid;
                MediaUrl = mediaurl;
                MiniImage = "http://twitpic.com/show/mini/" + mediaid;
                ThumbImage = "http://twitpic.com/show/thumb/" + mediaid;
                Status = true;
                ErrorCode = 0;
                ErrorMessage = "";
            }

            /// <summary>
            /// Success without status or user ids, which are left at 0. It is used for the
            /// image-style reply or when those ids cannot be parsed.
            /// </summary>
            public TwitPicResponse(string mediaid, string mediaurl)
            {
                StatusID = 0;
                UserID = 0;
                MediaID = mediaid;
                MediaUrl = mediaurl;
                MiniImage = "http://twitpic.com/show/mini/" + mediaid;
                ThumbImage = "http://twitpic.com/show/thumb/" + mediaid;
                Status = true;
                ErrorCode = 0;
                ErrorMessage = "";
            }

            /// <summary>
            /// Error reported by the service itself: both ids are -1 and every string field except
            /// ErrorMessage is empty.
            /// </summary>
            public TwitPicResponse(int errorcode, string message)
            {
                StatusID = -1;
                UserID = -1;
                MediaID = "";
                MediaUrl = "";
                MiniImage = "";
                ThumbImage = "";
                Status = false;
                ErrorCode = errorcode;
                ErrorMessage = message;
            }

            /// <summary>
            /// Local failure such as a connection or parse error. Fields not set here keep their
            /// defaults, so the ids are 0 and MediaID, MediaUrl and the image paths are null rather
            /// than empty.
            /// </summary>
            public TwitPicResponse(string message)
            {
                Status = false;
                ErrorCode = 0;
                ErrorMessage = message;
            }
        }

        /// <summary>
        /// Carries the request, the finished body bytes and the caller's callback from UploadPhoto
        /// through both asynchronous callbacks.
        /// </summary>
        private class AsyncTwitPicData
        {
            public HttpWebRequest request;
            public ITwitPicUploadResult callback;
            public byte[] _contentRequestBytes;
        }
        
        /// <summary>
        /// Sends the image to UploadUrl with the app's TwitPic key and the OAuth consumer and
        /// access values as form fields. The message part is added only when tweetMessage is not
        /// empty. The method returns at once, and the result arrives later through callback.
        /// </summary>
        public static void UploadPhoto(byte[] binaryImageData, string ContentType, string tweetMessage, string filename, OAuthTwitter oAuthTwitter, ITwitPicUploadResult callback)
        {
            // boundary
            string boundary = System.Guid.NewGuid().ToString();

            // prepare web request
            string url = UploadUrl;
            var request = (HttpWebRequest)WebRequest.Create(url);
            // ISO-8859-1 maps each byte value 0 to 255 to exactly one character and back. Decoding
            // the image with it, then encoding the whole body with it, therefore puts the original
            // image bytes on the wire.
            string charset = "ISO-8859-1";
            request.ContentType = String.Format("multipart/form-data; charset=\"{0}\"; boundary={1}", charset, boundary);
            request.Method = "POST";

            var sb = new StringBuilder();

            // Each part opens with the boundary prefixed by two dashes, and the body closes with
            // the same line plus two trailing dashes.
            string sepLine = String.Format("--{0}", boundary);
            string endLine = String.Format("--{0}--", boundary);

            // Media
            sb.AppendLine(sepLine);

            // The media part is named media and carries the caller's file name and content type.
            string headerMedia = String.Format("Content-Disposition: file; name=\"{0}\"; filename=\"{1}\"", "media", filename);
            string binData = Encoding.GetEncoding(charset).GetString(binaryImageData, 0, binaryImageData.Length);

            sb.AppendLine(headerMedia);
            sb.AppendLine(string.Format("Content-Type: {0}", ContentType));
            sb.AppendLine();
            sb.AppendLine(binData);


            // key
            sb.AppendLine(sepLine);
            sb.AppendLine(String.Format("Content-Disposition: form-data; name=\"{0}\"", "key"));
            sb.AppendLine();
            sb.AppendLine(TWITPIC_KEY);

            // consumer
            sb.AppendLine(sepLine);
            sb.AppendLine(String.Format("Content-Disposition: form-data; name=\"{0}\"", "consumer_token"));
            sb.AppendLine();
            // The four OAuth values are taken from oAuthTwitter as they stand and sent in separate
            // plain form parts.
            sb.AppendLine(oAuthTwitter.OAuthConsumerKey);

            // consumer secret
            sb.AppendLine(sepLine);
            sb.AppendLine(String.Format("Content-Disposition: form-data; name=\"{0}\"", "consumer_secret"));
            sb.AppendLine();
            sb.AppendLine(oAuthTwitter.OAuthConsumerSecret);
            
            // token
            sb.AppendLine(sepLine);
            sb.AppendLine(String.Format("Content-Disposition: form-data; name=\"{0}\"", "oauth_token"));
            sb.AppendLine();
            sb.AppendLine(oAuthTwitter.OAuthToken);

            // token secret
            sb.AppendLine(sepLine);
            sb.AppendLine(String.Format("Content-Disposition: form-data; name=\"{0}\"", "oauth_secret"));
            sb.AppendLine();
            sb.AppendLine(oAuthTwitter.OAuthTokenSecret);

            // message
            if (!string.IsNullOrEmpty(tweetMessage))
            {
                sb.AppendLine(sepLine);
                sb.AppendLine(String.Format("Content-Disposition: form-data; name=\"{0}\"", "message"));
                sb.AppendLine("Content-Type: text/plain; charset=utf-8");
                sb.AppendLine();
                // Each UTF-8 byte of the message becomes one ISO-8859-1 character, so the final
                // encoding writes the bytes back unchanged and the part matches its utf-8 header.
                // For example, é becomes the UTF-8 bytes C3 A9, then two characters here, then C3
                // A9 again on the wire.
                sb.AppendLine(Encoding.GetEncoding(charset).GetString(Encoding.UTF8.GetBytes(tweetMessage)));
            }
          

            sb.AppendLine(endLine);

            // The whole body, text fields and image alike, is encoded once with the same charset
            // used to decode the image.
            AsyncTwitPicData data = new AsyncTwitPicData { _contentRequestBytes = Encoding.GetEncoding(charset).GetBytes(sb.ToString()), request = request, callback=callback };

            // This only starts the request; work continues in GetRequestStreamCallback once the
            // stream is ready.
            request.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), data);
        }

        /// <summary>
        /// Sends the image with a user name and password instead of OAuth values. An empty
        /// tweetMessage selects the plain upload address, while a non-empty one selects the
        /// upload-and-post address and adds the message part.
        /// </summary>
        public static void UploadPhoto(byte[] binaryImageData, string ContentType, string tweetMessage, string filename, string Username, string Password, ITwitPicUploadResult callback)
        {
            // boundary
            string boundary = System.Guid.NewGuid().ToString();

            // prepare web request
            string url = String.IsNullOrEmpty(tweetMessage)?TWITPIC_UPLOAD_API_URL: TWITPIC_UPLOAD_AND_POST_API_URL;
            var request = (HttpWebRequest)WebRequest.Create(url);
            string charset = "iso-8859-1";
            // Unlike the OAuth overload, this content type names no charset, though the body is
            // still encoded as ISO-8859-1 below.
            request.ContentType = String.Format("multipart/form-data; boundary={0}", boundary);
            request.Method = "POST";

            var sb = new StringBuilder();

            string sepLine = String.Format("--{0}", boundary);
            string endLine = String.Format("--{0}--", boundary);

            // Media
            sb.AppendLine(sepLine);

            string headerMedia = String.Format("Content-Disposition: file; name=\"{0}\"; filename=\"{1}\"", "media", filename);
            // Same byte-for-character conversion as in the OAuth overload, so the image bytes
            // survive the final encoding.
            string binData = Encoding.GetEncoding(charset).GetString(binaryImageData, 0, binaryImageData.Length);

            sb.AppendLine(headerMedia);
            sb.AppendLine(string.Format("Content-Type: {0}", ContentType));
            sb.AppendLine();
            sb.AppendLine(binData);

            // twitter username
            sb.AppendLine(sepLine);
            sb.AppendLine(String.Format("Content-Disposition: form-data; name=\"{0}\"", "username"));
            sb.AppendLine();
            sb.AppendLine(Username);

            // twitter password
            sb.AppendLine(sepLine);
            sb.AppendLine(String.Format("Content-Disposition: form-data; name=\"{0}\"", "password"));
            sb.AppendLine();
            sb.AppendLine(Password);

            // message
            if (!string.IsNullOrEmpty(tweetMessage))
            {
                sb.AppendLine(sepLine);
                sb.AppendLine(String.Format("Content-Disposition: form-data; name=\"{0}\"", "message"));
                sb.AppendLine("Content-Type: text/plain; charset=utf-8");
                sb.AppendLine();
                // As in the OAuth overload, the UTF-8 bytes come through the ISO-8859-1 round trip
                // unchanged.
                sb.AppendLine(Encoding.GetEncoding(charset).GetString(Encoding.UTF8.GetBytes(tweetMessage)));
            }
          

            sb.AppendLine(endLine);

            AsyncTwitPicData data = new AsyncTwitPicData { _contentRequestBytes = Encoding.GetEncoding(charset).GetBytes(sb.ToString()), request = request, callback=callback};

            request.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), data);
        }

        private static void GetRequestStreamCallback(IAsyncResult asynchronousResult)
        {
            // The state is the AsyncTwitPicData passed in by UploadPhoto.
            AsyncTwitPicData data = (AsyncTwitPicData)asynchronousResult.AsyncState;

            try
            {
                HttpWebRequest request = data.request;
                Stream postStream = request.EndGetRequestStream(asynchronousResult);
                try
                {
                    postStream.Write(data._contentRequestBytes, 0, data._contentRequestBytes.Length);
                }
                finally
                {
                    // The stream is closed even if writing fails, before the response is
                    // requested.
                    postStream.Close();
                }

                // The same state object goes on to GetResponseCallback.
                request.BeginGetResponse(new AsyncCallback(GetResponseCallback), data);
            }
            catch (Exception ex)
            {
                // Failures in getting or writing the stream, or in starting the response, are
                // reported on the UI thread as a message-only error that includes the exception
                // text.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    data.callback.OnTwitPicUploadError(new TwitPicResponse("Connection error"+ex.ToString()));
                });
            }
        }

        private static void GetResponseCallback(IAsyncResult asynchronousResult)
        {
            AsyncTwitPicData data = (AsyncTwitPicData)asynchronousResult.AsyncState;
            try
            {
                HttpWebRequest request = data.request;
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);
                // On 401 the unauthorized callback runs right here, not through the dispatcher.
                // Processing then goes on: the body is still read and parsed, and an OK or error
                // callback follows.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    data.callback.OnTwitPicUnauthorized();
                }

                Stream streamResponse = response.GetResponseStream();
                StreamReader streamRead = new StreamReader(streamResponse);
                string responseString;
                try
                {
                    responseString = streamRead.ReadToEnd();
                }
                finally
                {
                    // The stream, reader and response are closed whatever ReadToEnd does.
                    streamResponse.Close();
                    streamRead.Close();
                    response.Close();
                }

                // Parsing happens on this thread; only the callback is dispatched.
                var resTwitPic = RSPXMLParser(responseString);

                // The callbacks run on the UI thread through the dispatcher.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (resTwitPic.Status)
                    {
                        data.callback.OnTwitPicUploadOK(resTwitPic);
                    }
                    else
                    {
                        data.callback.OnTwitPicUploadError(resTwitPic);
                    }
                });
            }
            catch (Exception ex)
            {
                // Covers a failed response, a failed read and a parse exception that escapes
                // RSPXMLParser, all reported as a connection error.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    data.callback.OnTwitPicUploadError(new TwitPicResponse("Connection error"+ex.ToString()));
                });
            }
        }

        /// <summary>
        /// Reads two reply shapes: an rsp root with a status or stat attribute, or an image root
        /// with id and url children. Any other root yields an Unknown answer response.
        /// </summary>
        private static TwitPicResponse RSPXMLParser(string XMLresponse)
        {
            // XDocument.Parse runs outside the try, so a body that is not XML throws to
            // GetResponseCallback. There it is reported as a connection error, not as an XML parse
            // error.
            var xml = XDocument.Parse(XMLresponse);
            string stat = null;
            try
            {
                XElement rsp = xml.Element("rsp");
                if (rsp != null)
                {
                    // The status attribute is used when present. If rsp has neither status nor
                    // stat, reading Value on null throws and the catch below returns an XML parse
                    // error.
                    if (rsp.Attribute(XName.Get("status")) != null)
                        stat = rsp.Attribute(XName.Get("status")).Value;
                    else
                        stat = rsp.Attribute(XName.Get("stat")).Value;


                    if (stat == "ok")
                    {
                        String mediaid = rsp.Element("mediaid").Value;
                        String mediaurl = rsp.Element("mediaurl").Value;
                        // userid and statusid are optional here. For example, an ok reply with
                        // mediaid and mediaurl but no userid makes Element return null, so Value
                        // throws and the fallback builds the result without ids.
                        try
                        {
                            int userid = int.Parse(rsp.Element("userid").Value);
                            int statusid = int.Parse(rsp.Element("statusid").Value);
                            return new TwitPicResponse(statusid, userid, mediaid, mediaurl);
                        }
                        catch {
                            return new TwitPicResponse(mediaid, mediaurl);
                        }
                    }
                    else
                    {
                        // Any stat other than ok is treated as an error, which needs err/code as
                        // an integer and err/msg. If either is missing or malformed, the outer
                        // catch returns an XML parse error.
                        int ecode = int.Parse(rsp.Element("err").Element("code").Value);
                        string emsg = rsp.Element("err").Element("msg").Value;
                        return new TwitPicResponse(ecode, emsg);
                    }

                }

                // Reached only when there is no rsp root, because every rsp branch returns.
                XElement img = xml.Element("image");
                if (img != null)
                {
                    String mediaid = img.Element("id").Value;
                    String mediaurl = img.Element("url").Value;
                    return new TwitPicResponse(mediaid, mediaurl);
                }
                
                return new TwitPicResponse("Unknown answer");
            }
            catch (Exception ex)
            {
                // The exception text is appended to the message passed to the caller's error
                // callback.
                return new TwitPicResponse("XML Parse error: " + ex.ToString());
            }

        }
    }
}
