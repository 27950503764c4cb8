// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): the sign-in service is not on
// this machine, so activating it changes nothing: Unity's Social stays as it is and no user signs
// in.
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform s_instance;

        PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return Activate(); }
        }

        /// <summary>
        /// No user is signed in, so there is nothing to sign out.
        /// </summary>
        public void SignOut()
        {
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            s_instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            if (s_instance == null)
            {
                s_instance = new PlayGamesPlatform(new PlayGamesClientConfiguration());
            }
            return s_instance;
        }
    }
}
