// Stand-in for the SOMAWP7 ad viewer: no ads are fetched. Started, it shows a stand-in ad (NewAdAvailable);
// a tap on it is an ad click; stopped, it shows none.
using System;
using System.Windows.Controls;

namespace SOMAWP7
{
    public class SomaAdViewer : Control
    {
        public delegate void OnAdError(object sender, string ErrorCode, string ErrorDescription);

        public bool AdsRunning { get; private set; }

        public event EventHandler AdClick;
        public event EventHandler NewAdAvailable;
        public event OnAdError AdError;

        public void StartAds()
        {
            AdsRunning = true;
            // Raised at once, where the real viewer raises it only after an ad has downloaded.
            if (NewAdAvailable != null) NewAdAvailable(this, EventArgs.Empty);
        }

        public void StopAds()
        {
            AdsRunning = false;
        }

        internal override bool OnUserTap()
        {
            if (AdsRunning && AdClick != null) AdClick(this, EventArgs.Empty);
            return true;
        }

        internal void RaiseAdError(string errorCode, string errorDescription)
        {
            if (AdError != null) AdError(this, errorCode, errorDescription);
        }
    }
}
