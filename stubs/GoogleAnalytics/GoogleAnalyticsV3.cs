// Stand-in for the Google Analytics plugin's component; AlleTro.Bridge records the analytics.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour { }
