// Stand-in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms: there is no sign-in service here, so
// the local user stays signed out, authentication fails and reports are not sent (callbacks get false).
using System;

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; } = new SocialPlatforms.Impl.LocalSocialPlatform();

        public static SocialPlatforms.ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class UserProfile : IUserProfile
    {
        public string userName { get; protected set; } = "";
        public string id { get; protected set; } = "0";
        public Texture2D image { get; protected set; }

        public override string ToString()
        {
            return id + " - " + userName;
        }
    }

    public class LocalUser : UserProfile, ILocalUser
    {
        /// <summary>
        /// The callback always gets false here and the user stays signed out. Unity's local
        /// platform instead signs in a local user and reports true.
        /// </summary>
        public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
        public void LoadFriends(Action<bool> callback) { callback?.Invoke(false); }
        public IUserProfile[] friends { get { return new IUserProfile[0]; } }
        public bool authenticated { get { return false; } }
        public bool underage { get { return false; } }
    }

    public class LocalSocialPlatform : ISocialPlatform
    {
        readonly LocalUser m_LocalUser = new LocalUser();

        public ILocalUser localUser { get { return m_LocalUser; } }
        /// <summary>
        /// The score is dropped and false is reported. Unity's local platform keeps reported scores
        /// and progress.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
        public void ShowAchievementsUI() { }

        public override string ToString()
        {
            return "UnityEngine.SocialPlatforms.Local";
        }
    }
}
