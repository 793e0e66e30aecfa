// Stand-in for the Google Mobile Ads SDK: a full-screen ad; a load fills on the next frame (or fails to, while FailToFill is set) and a shown ad closes on the next frame.
using System;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        // Set only by a test's own call: loads then fail to fill.
        public static bool FailToFill;

        private bool m_loaded;
        private bool m_destroyed;

        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
        public event EventHandler<EventArgs> AdClosed;

        public InterstitialAd(string adUnitId)
        {
        }

        public bool IsLoaded()
        {
            return m_loaded;
        }

        public void LoadAd(AdRequest request)
        {
            bool fail = FailToFill;
            StandInDriver.NextFrame(() =>
            {
                if (m_destroyed)
                {
                    return;
                }
                if (fail)
                {
                    AdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
                    return;
                }
                m_loaded = true;
                AdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            if (!m_loaded || m_destroyed)
            {
                return;
            }
            m_loaded = false;
            StandInDriver.NextFrame(() =>
            {
                if (!m_destroyed)
                {
                    AdClosed?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public void Destroy()
        {
            m_destroyed = true;
            m_loaded = false;
        }
    }
}
