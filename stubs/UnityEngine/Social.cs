// Stand-in for Unity's engine (UnityEngine.Social, UnityEngine.SocialPlatforms): by default a local platform that keeps what was reported.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
    }

    // Keeps the last progress per achievement and the last score per board, prints each report, and answers true.
    public class Local : ISocialPlatform
    {
        public readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        private readonly LocalUser user = new LocalUser();

        public ILocalUser localUser { get { return user; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            this.progress[achievementID] = progress;
            Console.WriteLine("Social.ReportProgress: " + achievementID + " " + progress);
            if (callback != null) callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            scores[board] = score;
            Console.WriteLine("Social.ReportScore: " + board + " " + score);
            if (callback != null) callback(true);
        }

        public class LocalUser : ILocalUser
        {
            public bool authenticated;

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null) callback(true);
            }
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active = new Local();

        static Social()
        {
            // Each host reset puts back a fresh Local, dropping any platform a test placed in
            // Active; Unity's Social has no such reset.
            Host.reset += () => Active = new Local();
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }
    }
}
