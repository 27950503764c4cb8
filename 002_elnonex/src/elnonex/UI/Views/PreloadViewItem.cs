/*
 * Tracks the loading of one IView. Load creates a new T and calls its Preload with a callback that
 * marks the item Loaded and then runs each callback registered through AddCallback, in order.
 * Callbacks added after loading finishes are stored but not run. State starts at NotLoaded and
 * only ever becomes Loaded; Loading is never set.
 */
using System.Collections.Generic;

namespace ELNONEX.UI.Views
{
    public class PreloadViewItem
    {
        public enum LoadingState
        {
            NotLoaded,
            Loading,
            Loaded
        }

        public delegate void OnFinished(object userData);
        public struct CallbackData
        {
            public OnFinished callback;
            public object userData;
        }

        private IView m_view;
        private LoadingState m_state = LoadingState.NotLoaded;
        private List<CallbackData> m_callbacks = new List<CallbackData>();

        public LoadingState State { get { return m_state; } }
        public IView View { get { return m_view; } }

        public void Load<T>() where T:IView,new()
        {
            // Loading again only logs an error, then replaces m_view with a new instance.
            if (State == LoadingState.Loaded)
            {
                RiDebug.LogError("Not going to load something that is already loaded!");
            }

            m_view = new T();
            m_view.Preload(() => OnLoaded(this));
        }

        public void AddCallback(OnFinished callback, object userData)
        {
            // Null callbacks are dropped instead of stored.
            if (callback != null)
            {
                var callbackData = new CallbackData();
                {
                    callbackData.callback = callback;
                    callbackData.userData = userData;
                }
                m_callbacks.Add(callbackData);
            }
        }

        private static void OnLoaded(object userData)
        {
            // The callback is static, so the item itself is passed in as userData.
            var item = (PreloadViewItem)userData;
            item.m_state = LoadingState.Loaded;

            // The list is never cleared, so a second completed load runs every callback again.
            for (int i = 0; i < item.m_callbacks.Count; ++i)
            {
                var callbackData = item.m_callbacks[i];
                callbackData.callback(callbackData.userData);
            }
        }
    }
}
