/*
 * Declares three enumerations for the ad code: the ProviderID values, the Priority and Sequence
 * profile modes, and the ShowAdResult values.
 */
using UnityEngine;

namespace garlavio.ad
{
    [SerializeField]
    public enum ProviderID
    {
        Admob,
        FbAd,
        UnityAd,
        Vungle,
        ChartBoost,
    }
    
    public enum ProfileMode
    {
        Priority,
        Sequence,
    }
    
    public enum ShowAdResult
    {
        Shown,
        NoInternet,
        NoAds,
        SkipByOther,
    }
}
