// Stand-in for Google Mobile Ads' failed-to-load event arguments.
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs { }
}
