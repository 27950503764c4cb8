/*
 * Shows the friend list, reusing row objects through a recycle queue. Show only sends a friends
 * request. The FriendsListUpdated event, or a delayed call after FriendRequestListUpdate, rebuilds
 * rows from FriendsService's list, registers each friend with OnlineStatusChecker, then sorts and
 * lays them out. ResetPosition filters rows by the search text and stacks the visible ones top to
 * bottom, resizing the scroll content. Rows dropped on rebuild or by RemoveUnit are disabled and
 * queued, and CreateFriend takes from that queue before instantiating anything new.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    /// <summary>
    /// Show and Hide are not tied to OnEnable or OnDisable here; OnEnable only clears the toggles
    /// on existing rows.
    /// </summary>
    public class FriendsUiListPage : MonoBehaviourUi
    {

        [SerializeField] private GameObject          m_noFriendsNotification;

        [SerializeField] private GameObject m_freindUnitPrefab;
        [SerializeField] private ScrollRect m_scrollRect;

        [SerializeField] private RectTransform m_freindsListRoot;
        [SerializeField] private Button m_SearchFriendBtn;
        [SerializeField] private Text m_searchText;
        [SerializeField] private ScBtnEffect m_searchBtnEffect;

        private GameEventListener                   m_gameEventListener;
        /// <summary>
        /// Holds the last row reported by Friend_ItemExpand; comparisons against it use instance
        /// ids.
        /// </summary>
        private FriendUnit                          _nowExpandFriendUnit;
        /// <summary>
        /// listFriendUnits holds rows in display order, whether visible or filtered out, and
        /// m_recoveryFriendUnits holds disabled rows waiting for reuse. Rows move from the list to
        /// the queue on rebuild or removal, and back again in CreateFriend.
        /// </summary>
        private List<FriendUnit>                    listFriendUnits = new List<FriendUnit>() ;
        private Queue<FriendUnit>                   m_recoveryFriendUnits = new Queue<FriendUnit>();
        /// <summary>
        /// The gap after each row; rows of height 80 land at y = 0, -83 and -166.
        /// </summary>
        private float                               cellPaddingSize=3;

        private void Awake()
        {
            m_gameEventListener = new GameEventListener();
            m_gameEventListener.ListenForEvent ( (int) EGameEvents.FriendsListUpdated,      OnFriendUpdate );
            m_gameEventListener.ListenForEvent ( (int) EGameEvents.Friend_ItemExpand,        OnItemExpand );
            m_gameEventListener.ListenForEvent ( (int) EGameEvents.USER_STATUS_CHANGED,     OnStatusChanged );
            m_gameEventListener.ListenForEvent ( (int) EGameEvents.FriendRequestListUpdate,       OnFriendRequestUpdate );
            m_gameEventListener.ListenForEvent ( (int) EGameEvents.FriendUnSubscribe,       CheckNotification );
            
            // The search button only re-filters rows locally and fires FriendPageRefresh; it sends
            // no query of its own.
            m_SearchFriendBtn.onClick.AddListener ( SearchFriend );
        }

     

        public override void Show()
        {
            GetFriends.Send();
        }


        public override void Hide()
        {
        }

        private void OnEnable()
        {
            foreach ( FriendUnit unit in listFriendUnits )
            {
                unit.ClearToggle ( );
            }
        }


        private void OnDestroy()
        {
            if ( m_gameEventListener != null )
            {
                m_gameEventListener.Destroy();
                m_gameEventListener = null;
            }
        }

        /// <summary>
        /// Rebuilds the rows from the service's current friend list.
        /// </summary>
        private void Reset()
        {
            CreateFriendsList();
        }

        private void SearchFriend()
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager> ( ).SendEvent ( ( int ) EGameEvents.FriendPageRefresh , null );
            ResetPosition ( );
        }

        public void OnFbBtnClick ( )
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4);
            if ( ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance == null )
                return;


            ServiceLocator<SDK.FaceBookManager>.Instance.LoginFb ( );


        }

        ///friendsListUpdated
        private EventResult OnFriendUpdate ( object args )
        {
            // Updates that arrive while this object is inactive are dropped, and the rows stay as
            // they were until the next update.
            if ( !gameObject.activeSelf )
                return null;//temp solve for list will be chained when not expand

            // The list is read here only to test for null; CreateFriendsList reads it again
            // itself.
            List<HTTPRequests.GetFriends.FriendListData> list = Services.Get<FriendsService> ( ).GetFriendsList ( );
            if ( list != null )
            {
                CreateFriendsList ( );
            }

            // The text status is hidden after every update that reaches this point, even when the
            // list was null.
            Services.Get<EventManager> ( ).SendEvent ( (int)EGameEvents.FRIEND_SHOW_TEXTSTATU , new GameEventTypes.FriendShowTextStatus { show = false } );
            return null;
        }

        void CreateFriendsList()
        {
            float height = 0;
            m_freindsListRoot.sizeDelta = new Vector2 ( m_freindsListRoot.sizeDelta.x , 0 );
            // Every current row is disabled and queued before the rebuild, so the same objects are
            // handed out again in the same order.
            for ( int i = 0 ; i < listFriendUnits.Count ; i++)
            {
                m_recoveryFriendUnits.Enqueue ( listFriendUnits[i] );
                listFriendUnits[i].gameObject.SetActive ( false );
            }
            listFriendUnits.Clear ( );
             
            List<HTTPRequests.GetFriends.FriendListData> list = Services.Get<FriendsService> ( ).GetFriendsList ( );
            if ( list != null )
            {
                if ( list.Count > 0 )
                {
                    for (int i = 0 ; i < list.Count ; i ++)
                    {
                        FriendUnit unit = CreateFriend ( list[i] );
                        listFriendUnits.Add ( unit );
                        // Rows are first stacked in service order; SortList and ResetPosition then
                        // overwrite these positions.
                        unit.root.anchoredPosition = new Vector2 ( unit.root.anchoredPosition.x , -height );
                        height += unit.GetHeight ( )+ cellPaddingSize;

                        // Each friend's user id is registered with OnlineStatusChecker on every
                        // rebuild.
                        Services.Get<Service.OnlineStatusChecker>().SubscribeToUser(list[i].user.userId);
                    }

                    Vector2 newSize = m_freindsListRoot.sizeDelta;
                    newSize.y = height;
                    m_freindsListRoot.sizeDelta = newSize;
                }
                // Sorting and layout also run for an empty list, which leaves the content height
                // at 0.
                SortList ();
                ResetPosition ( );
            }
            else
            {
                // A null list sets the content height to 400 and skips ResetPosition; the old rows
                // were already disabled above.
                Vector2 newSize = m_freindsListRoot.sizeDelta;
                m_freindsListRoot.sizeDelta = new Vector2 ( newSize.x , 400 );
            }
        }

        private FriendUnit CreateFriend(HTTPRequests.GetFriends.FriendListData data )
        {
            // A reused row is reparented, reset and re-initialized, but it stays inactive until
            // ResetPosition enables it.
            if ( m_recoveryFriendUnits.Count > 0)
            {
                FriendUnit deQueue = m_recoveryFriendUnits.Dequeue ( );
                deQueue.transform.SetParent     ( m_freindsListRoot , false );
                deQueue.transform.localScale    = Vector3.one;
                deQueue.transform.localRotation = Quaternion.identity;
                deQueue.Initial                 ( data );
                deQueue.root.anchoredPosition   = Vector2.zero;
                return deQueue;
            }
            // A new row is instantiated only when no disabled row is waiting in the queue.
            GameObject obj = Instantiate ( m_freindUnitPrefab );
            ApplyShader.ReassignShader ( obj );
            obj.transform.SetParent         ( m_freindsListRoot , false );
            obj.transform.localScale        = Vector3.one;
            obj.transform.localRotation     =  Quaternion.identity;  
            FriendUnit unit = obj.GetComponent<FriendUnit> ( );
            unit.Initial ( data );
            unit.root.anchoredPosition = Vector2.zero;
            return unit;
        }

        /// <summary>
        /// Filters case-insensitively by substring: the search text is uppercased and trimmed, and
        /// so is each name, so "ann " matches "Joanne". Empty text matches every row, since
        /// Contains("") is true. Visible rows stack down from y = 0, and hidden rows take no space.
        /// </summary>
        public void ResetPosition ( )
        {
            float height = 0;
            for( int i = 0 ; i < listFriendUnits.Count ; i++)
            {
                string s = m_searchText.text.ToUpper ( );
                FriendUnit unit = listFriendUnits[i];
                string _t = listFriendUnits[i].srcData.user.appDisplayName.ToUpper ( );
                
                if ( !_t.Contains ( s.Trim ( ) ) )
                {
                    unit.gameObject.SetActive ( false );
                    continue;
                }
                unit.gameObject.SetActive ( true );
                unit.root.anchoredPosition = new Vector2 ( unit.root.anchoredPosition.x , -height );
                height += unit.GetHeight ( ) + cellPaddingSize;
            }

            Vector2 newSize = m_freindsListRoot.sizeDelta;
            newSize.y = height;
            m_freindsListRoot.sizeDelta = newSize;
        }

        void ScrollToBottom ()
        {
            // A normalizedPosition of (0, 0) is the bottom-left of the scroll area, which shows
            // the end of the list.
            m_scrollRect.normalizedPosition = new Vector2 ( 0 , 0 );
        }

        /// <summary>
        /// The row is disabled and queued for reuse, and the remaining rows are laid out again so
        /// no gap is left.
        /// </summary>
        public void RemoveUnit(FriendUnit unit)
        {
            unit.gameObject.SetActive(false);

            m_recoveryFriendUnits.Enqueue ( unit );
            listFriendUnits.Remove(unit);
            ResetPosition();
        }

        private void SortList()
        {
            // Online friends come first and are ordered by name among themselves. If x is Matching
            // and y is InMatch, x goes after y. Every other pair is compared by display name with
            // string.CompareTo.
            listFriendUnits.Sort ( ( FriendUnit x , FriendUnit y ) =>
            {
                if ( x.GetStatus ( ) == Service.OnlineStatusChecker.UserStatus.Online && y.GetStatus ( ) != Service.OnlineStatusChecker.UserStatus.Online )
                    return -1;
                else if ( x.GetStatus ( ) != Service.OnlineStatusChecker.UserStatus.Online && y.GetStatus ( ) == Service.OnlineStatusChecker.UserStatus.Online )
                    return 1;

                else if ( x.GetStatus ( ) == Service.OnlineStatusChecker.UserStatus.Online && y.GetStatus ( ) == Service.OnlineStatusChecker.UserStatus.Online )
                    return x.srcData.user.appDisplayName.CompareTo ( y.srcData.user.appDisplayName );
                else if( x.GetStatus ( ) == Service.OnlineStatusChecker.UserStatus.Matching && y.GetStatus ( ) == Service.OnlineStatusChecker.UserStatus.InMatch )
                    return 1;

                else
                    return x.srcData.user.appDisplayName.CompareTo ( y.srcData.user.appDisplayName );
            } );
        }

        /// <summary>
        /// Any status change re-sorts and re-lays out the whole list.
        /// </summary>
        private EventResult OnStatusChanged ( object eventData )
        {
            SortList ();
            ResetPosition();
            return null;
        }
        
        private EventResult OnItemExpand( object eventData)
        {
            // The payload must be a FriendUnit, because the direct cast throws for any other type.
            FriendUnit unit = ( FriendUnit ) eventData;
            
            // find bottom item
            // if nowExpandItem is not bottom Item ,  it doesn't need fixed position
            float cur = float.MaxValue;//取最小值才是最下面那個
            Transform bottomItem = null;
            // Finds the lowest active child by local y; ties go to the later child because of <=.
            // If that child is the expanded row, the view scrolls to the bottom.
            for ( int i = 0 ; i < m_freindsListRoot.transform.childCount ; i ++ )
            {
                Transform _t = m_freindsListRoot.transform.GetChild ( i );
                if ( !(_t.gameObject.activeSelf) )
                    continue;

                if ( _t.localPosition.y <= cur )
                {
                    bottomItem = _t;
                    cur = _t.localPosition.y;
                }
            }

            if (bottomItem != null && bottomItem.GetInstanceID () == unit.transform.GetInstanceID () )
            {
                ScrollToBottom();
            }

            // A repeated expand of the same row returns early, but only after the scroll check has
            // already run.
            if ( _nowExpandFriendUnit != null && unit.GetInstanceID () == _nowExpandFriendUnit.GetInstanceID () )
                return null;

          
            _nowExpandFriendUnit = unit;

    
            return null;
        }

        private EventResult OnFriendRequestUpdate(object args)
        {
            // The rebuild is scheduled through TimerManager with a value of 1 instead of running
            // immediately.
            Services.Get<TimerManager>().Schedule(1 , OnDelayUpdateFriendList);
            return null;
        }

        private void OnDelayUpdateFriendList ( Timer timer )
        {
            // OnFriendUpdate ignores its argument, so passing null still triggers a full rebuild
            // when the page is active.
            OnFriendUpdate(null);
        }

        private EventResult CheckNotification ( object eventData )
        {
            // The payload must be a boxed long. The matching row checks its notification, and
            // every other row has its toggle cleared.
            long id = ( long ) eventData;
            foreach ( FriendUnit unit in listFriendUnits )
            {
                if ( unit.GetFriendId ( ).Equals ( id ) )
                {
                    unit.CheckNotification ( id );
                }
                else
                {
                    unit.ClearToggle ( );
                }
            }

            return null;
        }
    }
}
