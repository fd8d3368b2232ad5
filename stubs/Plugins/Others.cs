// Stand-ins for Google Play Games (sign-in service), SmartLocalization, Firebase.Database, garlavio.ad's AdsMaster (ad service) and Explodable (2D destruction plug-in).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SocialPlatforms;

// Stand-in for Google Play Games' configuration: nothing to configure here.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

// Stand-in for Google Play Games (sign-in service): no sign-in can be had here, so it answers false and keeps nothing.
namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;
        private readonly User user = new User();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
        }

        // Makes it Social's platform.
        public static void Activate()
        {
            if (instance == null)
                instance = new PlayGamesPlatform();
            Social.Active = instance;
        }

        public ILocalUser localUser { get { return user; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Console.WriteLine("PlayGames: ReportProgress " + achievementID + " " + progress + ": not signed in");
            if (callback != null) callback(false);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Console.WriteLine("PlayGames: ReportScore " + board + " " + score + ": not signed in");
            if (callback != null) callback(false);
        }

        private class User : ILocalUser
        {
            public void Authenticate(Action<bool> callback)
            {
                if (callback != null) callback(false);
            }
        }
    }
}

// Stand-in for SmartLocalization: only the system language's name, from .NET's culture.
namespace SmartLocalization
{
    public class LanguageManager
    {
        private static LanguageManager instance;

        public static LanguageManager Instance { get { return instance ?? (instance = new LanguageManager()); } }

        // "Russian" for ru-RU; "English" for the invariant culture.
        public string GetSystemLanguageEnglishName()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            if (culture.Equals(CultureInfo.InvariantCulture))
                return "English";
            while (!culture.Parent.Equals(CultureInfo.InvariantCulture))
                culture = culture.Parent;
            return culture.EnglishName;
        }
    }
}

// Stand-in for Firebase.Database: the game only imports the namespace, and a namespace needs a type to exist.
namespace Firebase.Database
{
    internal class FirebaseDatabase
    {
    }
}

// Stand-in for garlavio.ad's AdsMaster (ad service): no ads can be had; it says what it was asked.
namespace garlavio.ad
{
    public static class AdsMaster
    {
        public static bool bannerShown;
        public static int interstitials;
        // No reward ad can be had: only a test's own call sets this.
        public static bool rewardAvailable;

        public static void ShowBanner(object position = null)
        {
            bannerShown = true;
            Console.WriteLine("Ads: banner shown");
        }

        public static void HideBanner()
        {
            bannerShown = false;
            Console.WriteLine("Ads: banner hidden");
        }

        public static void ShowInterstitial(object onShown = null, object onClosed = null)
        {
            interstitials++;
            Console.WriteLine("Ads: interstitial shown");
        }

        public static void ShowReward(Action<bool> onDone)
        {
            Console.WriteLine(rewardAvailable ? "Ads: reward watched" : "Ads: no reward ad to show");
            if (onDone != null) onDone(rewardAvailable);
        }

        public static void Reset()
        {
            bannerShown = false;
            interstitials = 0;
            rewardAvailable = false;
        }
    }
}

// Stand-in for the 2D destruction plug-in's Explodable: the fragments are the object's inactive "piece" children.
public class Explodable : MonoBehaviour
{
    private readonly List<GameObject> fragments = new List<GameObject>();

    // Readies the fragments: children named "piece..." with a Rigidbody2D and a collider.
    public void fragmentInEditor()
    {
        fragments.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name.StartsWith("piece") && child.GetComponent<Rigidbody2D>() != null && child.GetComponent<Collider2D>() != null)
                fragments.Add(child.gameObject);
        }
    }

    // Sets the fragments free in the scene where they stand and removes the object.
    public void explode()
    {
        foreach (GameObject piece in fragments)
        {
            piece.transform.SetParent(null, true);
            piece.SetActive(true);
        }
        fragments.Clear();
        Destroy(gameObject);
    }
}

// Stand-in for the destruction plug-in's Rigidbody2D extension.
public static class Rigidbody2DExtension
{
    // Pushes the body away from the point: force * (1 - distance / radius), none beyond the radius.
    public static void AddExplosionForce(this Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius)
    {
        Vector2 away = body.position - (Vector2)explosionPosition;
        float distance = Vector2.Distance(body.position, explosionPosition);
        if (distance >= explosionRadius)
            return;
        body.AddForce(away.normalized * (explosionForce * (1f - distance / explosionRadius)));
    }
}
