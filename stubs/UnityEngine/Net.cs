// Stand-in for the Unity engine (not Unity itself): WWW and WWWForm, real HTTP GET and form POST
// to the URL given; a coroutine that yields a WWW goes on once the answer (or the error) is in.
// Also the sign-in and achievements service (Social), as a plain local stand-in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<string> m_task;
        string m_text;
        string m_error;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            m_task = form == null
                ? send(() => s_client.GetAsync(url))
                : send(() => s_client.PostAsync(url, new FormUrlEncodedContent(form.m_fields)));
        }

        static async Task<string> send(Func<Task<HttpResponseMessage>> request)
        {
            using (HttpResponseMessage response = await request().ConfigureAwait(false))
            {
                string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
                return body;
            }
        }

        /// <summary>The frame loop waits here for the answer, so a yielded request is done on the next step.</summary>
        internal bool waitDone()
        {
            try
            {
                m_task.Wait(TimeSpan.FromSeconds(15));
            }
            catch (AggregateException)
            {
            }
            return true;
        }

        void finish()
        {
            if (m_text != null || m_error != null) return;
            waitDone();
            if (m_task.IsCompletedSuccessfully) m_text = m_task.Result;
            else
            {
                m_text = string.Empty;
                m_error = m_task.Exception == null ? "timeout" : m_task.Exception.GetBaseException().Message;
            }
        }

        public string text { get { finish(); return m_text; } }
        public string error { get { finish(); return m_error; } }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    /// <summary>
    /// Stand-in for the platform's sign-in and achievements service: the local user signs in,
    /// reported progress is kept for the run, and the achievements screen is printed.
    /// </summary>
    public static class Social
    {
        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Console.WriteLine("[Social] signed in");
                callback(true);
            }
        }

        static LocalUser s_user = new LocalUser();
        static readonly Dictionary<string, Achievement> s_achievements = new Dictionary<string, Achievement>();

        public static ILocalUser localUser { get { return s_user; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Achievement a;
            if (!s_achievements.TryGetValue(achievementID, out a)) s_achievements[achievementID] = a = new Achievement { id = achievementID };
            a.percentCompleted = Math.Max(a.percentCompleted, progress);
            Console.WriteLine("[Social] progress " + achievementID + " " + progress + "%");
            callback(s_user.authenticated);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(new List<Achievement>(s_achievements.Values).ToArray());
        }

        public static void ShowAchievementsUI()
        {
            Console.WriteLine("[Social] achievements:" + (s_achievements.Count == 0 ? " none" : string.Empty));
            foreach (Achievement a in s_achievements.Values) Console.WriteLine("[Social]   " + a.id + " " + a.percentCompleted + "%");
        }

        /// <summary>A new run of the service: signed out, nothing reported.</summary>
        public static void reset()
        {
            s_user = new LocalUser();
            s_achievements.Clear();
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public static class GameCenterPlatform
    {
        public static void ShowDefaultAchievementCompletionBanner(bool value) { }
    }
}
