/*
 * Fetches users' profile pictures, caches each texture under the id taken from the user's avatar
 * string, and merges callers who ask for the same user or avatar into one request. A user id with
 * no known avatar sends a profile request. The Player_GotProfile event then reaches OnGotProfile,
 * which resolves the avatar and goes on like a direct request. Picture downloads run one at a time
 * through m_loadingQueue: DownloadImage fills the cache and calls the waiting callbacks, then
 * LoadNextImage starts the next download. UpdateProfileImage binds the result to a view and
 * ignores replies meant for a user the view no longer shows.
 */
using System;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using UnityEngine;

public class ProfileImageService
{
    #region Variable
    private const string FACEBOOK_PROFILE_IMAGE_URL = "https://graph.facebook.com/{0}/picture";

    /// <summary>
    /// Pending downloads in order. The head entry is the download in progress and stays queued
    /// until its reply arrives, so a count of zero means nothing is downloading.
    /// </summary>
    private Queue<LoadingInfo> m_loadingQueue = new Queue<LoadingInfo>();
    /// <summary>
    /// Callbacks waiting for a user's profile to reveal the avatar, keyed by user id. Several
    /// callers share one entry as a combined delegate.
    /// </summary>
    private Dictionary<long, Action<Texture2D>> _loadingAvatar;
    private Dictionary<long, string> _userIdToAvatar;
    /// <summary>
    /// Callbacks waiting for a picture download, keyed by the full avatar string.
    /// </summary>
    private Dictionary<string, Action<Texture2D>> _loadingProfile;
    /// <summary>
    /// Finished textures, keyed by the id extracted from the avatar and not by the avatar string
    /// itself.
    /// </summary>
    private Dictionary<string, Texture2D> _avatarToFacebookProfileImages;
    /// <summary>
    /// The latest user each view was asked to show, used to drop late replies.
    /// </summary>
    private Dictionary<ProfileImageView, long> _viewToUserId = new Dictionary<ProfileImageView, long>();

    EventListener m_listener;
    #endregion

    struct LoadingInfo
    {
        public string facebookId;
        public string avatar;

        public LoadingInfo(string facebookId, string avatar)
        {
            this.facebookId = facebookId;
            this.avatar = avatar;
        }
    }

    public ProfileImageService()
    {
        _loadingAvatar = new Dictionary<long, Action<Texture2D>>();
        _userIdToAvatar = new Dictionary<long, string>();
        _loadingProfile = new Dictionary<string, Action<Texture2D>>();
        _avatarToFacebookProfileImages = new Dictionary<string, Texture2D>();

        m_listener = new EventListener();
        m_listener.ListenForEvent(EGameEvents.Player_GotProfile, OnGotProfile);
    }

    public void UpdateUserIdToAvatar(long userId, string avatar)
    {
        if (_userIdToAvatar.ContainsKey(userId))
        {
            _userIdToAvatar[userId] = avatar;
        }
        else
        {
            _userIdToAvatar.Add(userId, avatar);
        }
    }
    
    public void LoadFacebookProfileImageWithUserId(long userId, Action<Texture2D> onTextureReady)
    {
        if (_userIdToAvatar.ContainsKey(userId))  // has avatar info
        {
            LoadFacebookProfileImageWithAvatar(_userIdToAvatar[userId], onTextureReady);
        }
        else if (!_loadingAvatar.ContainsKey(userId))  // don't have avatar info
        {
            // The first caller for this user stores its callback and sends the one profile
            // request. Later callers are chained onto the same entry in the else branch.
            _loadingAvatar.Add(userId, onTextureReady);
            Services.Get<ELNONEX.PlayerManager>().GetOrUpdateProfile(userId);

        }
        else
        {
            _loadingAvatar[userId] += onTextureReady;
        }
    }

    void LoadFacebookProfileImageWithAvatar(string avatar, Action<Texture2D> onTextureReady)
    {
        // Callbacks must accept null: it means the user has no usable picture.
        if (string.IsNullOrEmpty(avatar))
        {
            onTextureReady(null);
            return;
        }

        string facebookId = AvatarToFacebookID(avatar);
        if (string.IsNullOrEmpty(facebookId))
        {
            onTextureReady(null);
            return;
        }

        if (_avatarToFacebookProfileImages.ContainsKey(facebookId))
        {
            onTextureReady(_avatarToFacebookProfileImages[facebookId]);
        }
        else if (!_loadingProfile.ContainsKey(avatar))
        {
            _loadingProfile.Add(avatar, onTextureReady);

            // The download starts at once only when nothing is in flight. Either way the entry is
            // queued; when the queue was empty it becomes the head, which LoadNextImage removes
            // after this download ends.
            if (m_loadingQueue.Count == 0)
            {
                DownloadImage(facebookId, avatar);
            }
            m_loadingQueue.Enqueue(new LoadingInfo(facebookId, avatar));
        }
        else
        {
            _loadingProfile[avatar] += onTextureReady;
        }
    }

    /// <summary>
    /// Removes the fixed prefix and returns the rest as the id. A string without the prefix comes
    /// back whole, and avatar must not be null.
    /// </summary>
    public string AvatarToFacebookID(string avatar)
    {
        return avatar.Replace("avatar://facebook?id=", string.Empty);
    }

    EventResult OnGotProfile(object evtData)
    {
        var profile = (GetProfile.ProfileDataRoot)evtData;
        if (profile != null)
        {
            Action<Texture2D> onTextureReady = null;
            // Only profiles this service asked for are acted on. The entry is removed before
            // loading, and the avatar is stored so later requests for this user skip the profile
            // call.
            if (_loadingAvatar.TryGetValue(profile.userId, out onTextureReady))
            {
                _loadingAvatar.Remove(profile.userId);
                UpdateUserIdToAvatar(profile.userId, profile.avatar);
                LoadFacebookProfileImageWithAvatar(_userIdToAvatar[profile.userId], onTextureReady);
            }
        }

        return null;
    }

    public void UpdateProfileImage(ProfileImageView view, long userId)
    {
        // The view is cleared and hidden first so nothing of the previous user shows while
        // loading. A null result leaves it hidden.
        view.SetProfileImage(null);
        view.SetProfileImageActive(false);
        _viewToUserId[view] = userId;

        LoadFacebookProfileImageWithUserId(userId, (obj) =>
        {
            long latestUserId;
            // Example: the view is asked for user 5, then for user 7 before 5's picture arrives.
            // The map now holds 7, so 5's reply is ignored and only 7's is shown.
            if (_viewToUserId.TryGetValue(view, out latestUserId) && latestUserId == userId)
            {
                _viewToUserId.Remove(view);
                if (null != obj)
                {
                    view.SetProfileImage(obj);
                    view.SetProfileImageActive(true);
                }
            }
        });
    }

    void DownloadImage(string facebookID, string avatar)
    {
        DownloadTextureRequest.Send(string.Format(FACEBOOK_PROFILE_IMAGE_URL, facebookID),
            (texture) =>
            {
                // Replaces any image already cached under this id.
                _avatarToFacebookProfileImages[facebookID] = texture;
                // The avatar's waiting callbacks run once with the new texture, and the entry is
                // removed either way, so a later request for this avatar is served from the cache.
                if (_loadingProfile[avatar] == null)
                {
                    _loadingProfile.Remove(avatar);
                }
                else
                {
                    _loadingProfile[avatar](_avatarToFacebookProfileImages[facebookID]);
                    _loadingProfile.Remove(avatar);
                }

                // Callers still waiting in _loadingAvatar under any user id mapped to this avatar
                // get the same texture, and their entries are removed.
                if (_userIdToAvatar.ContainsValue(avatar))
                {
                    foreach (var keyvalue in _userIdToAvatar)
                    {
                        if (keyvalue.Value == avatar && _loadingAvatar.ContainsKey(keyvalue.Key))
                        {
                            if (_loadingAvatar[keyvalue.Key] == null)
                            {
                                _loadingAvatar.Remove(keyvalue.Key);
                            }
                            else
                            {
                                _loadingAvatar[keyvalue.Key](_avatarToFacebookProfileImages[facebookID]);
                                _loadingAvatar.Remove(keyvalue.Key);
                            }
                        }
                    }
                }

                LoadNextImage();
            });
    }

    /// <summary>
    /// Removes the finished head, then starts the next queued download, if there is one.
    /// </summary>
    void LoadNextImage()
    {
        m_loadingQueue.Dequeue();

        if (m_loadingQueue.Count == 0)
        {
            return;
        }

        var info = m_loadingQueue.Peek();
        DownloadImage(info.facebookId, info.avatar);
    }
}
