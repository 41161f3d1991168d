// Stand-in for LinqToTwitter's OAuthTwitter: Twitter's authorisation is not reached; it grants an access token
// and secret to whoever asks with a consumer key and secret.
using System;

namespace LinqToTwitter
{
    public class OAuthTwitter
    {
        public string OAuthConsumerKey { get; set; }
        public string OAuthConsumerSecret { get; set; }
        public string OAuthToken { get; set; }
        public string OAuthTokenSecret { get; set; }

        public bool Authorize()
        {
            if (string.IsNullOrEmpty(OAuthConsumerKey) || string.IsNullOrEmpty(OAuthConsumerSecret))
                return false;
            OAuthToken = Guid.NewGuid().ToString("N");
            OAuthTokenSecret = Guid.NewGuid().ToString("N");
            return true;
        }
    }
}
