// Stand-in for the mobile ads SDK (namespace GoogleMobileAds.Api): banner and interstitial ads.
// There is no ad network here: a load fails with AdFailedToLoad, nothing is ever loaded, and
// showing or hiding is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdSize { Banner }

    public enum AdPosition { Top, Bottom }

    public class AdRequest
    {
        internal List<string> keywords = new List<string>();

        public class Builder
        {
            readonly AdRequest request = new AdRequest();

            public Builder AddKeyword(string keyword)
            {
                request.keywords.Add(keyword);
                return this;
            }

            public AdRequest Build() { return request; }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public abstract class AdUnit
    {
        readonly string kind, unitId;
#pragma warning disable 67
        public event EventHandler<EventArgs> AdLoaded;
#pragma warning restore 67
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

        protected AdUnit(string kind, string unitId)
        {
            this.kind = kind;
            this.unitId = unitId;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("ad " + kind + " load " + unitId + " [" + string.Join(",", request.keywords) + "]");
            if (AdFailedToLoad != null)
                AdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "no ad network" });
        }

        // Nothing is ever loaded here, so AdLoaded is never raised.
        public bool IsLoaded() { return false; }
        public void Show() { Debug.Log("ad " + kind + " show"); }
        public void Hide() { Debug.Log("ad " + kind + " hide"); }
    }

    public class BannerView : AdUnit
    {
        public BannerView(string unitId, AdSize size, AdPosition position) : base("banner", unitId) { }
    }

    public class InterstitialAd : AdUnit
    {
        public InterstitialAd(string unitId) : base("interstitial", unitId) { }
    }
}
