/*
 * Builds the lobby HUD screen, which shows the coin and bill balances and opens the shop. The
 * constructor loads the prefab, finds both currency buttons and subscribes to two game events.
 * Each button sends the open-shop event when the network check passes, or shows a no-connection
 * dialog when it fails. Balances refresh from the local player when the screen becomes visible or
 * a result finishes, while the victory-results event counts the coin label up from its pre-match
 * value using the nested AnimNum timer chain.
 */
using UnityEngine;
using System;
using TMPro;
using ELNONEX.Utils;
using ELNONEX.UI;
using ELNONEX.Event;

namespace ELNONEX.UI
{
    public class HudMainUI : ScreenBase
    {
        GameEventListener m_eventListener;

        GameObject m_buttonCoin;
        GameObject m_buttonBill;


        public HudMainUI()
        {
            // Root can only be used after LoadScreen, so the child lookups must come after it.
            LoadScreen("Assets/Bundles/UIPrefabs/Lobby/HudUI.prefab", CanvasType.Normal, true, "ui_prefabs");
            m_buttonCoin = ELNONEX.Utils.GameObjectUtils.FindChild(Root, "Coin(Soft)");
            m_buttonBill = ELNONEX.Utils.GameObjectUtils.FindChild(Root, "Bill(Hard)");

            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent( EGameEvents.MainGame_ResultDone, OnResultDone );
            m_eventListener.ListenForEvent( EGameEvents.MainGame_ShowVictoryResultsUI, OnUpdateCurrencies);
            UIEventListener.Get(m_buttonCoin).onClickGameObject = (e) =>
            {
                if( Tools.Network.CheckNetwork() )
                {
                    // The coin button opens the shop with the Exchange product type; the bill
                    // button below uses Purchase.
                    Services.Get<EventManager>().SendEvent( (int)EGameEvents.OPEN_COIN_SHOP, ELNONEX.RB.Data.IAPSettings.EProductType.Exchange );
                }
                else
                {
                    ManagerComponent<PopupManager>.Instance.LoadDialogBox( (dialogbox) =>
                    {
                        dialogbox.SetTitle( LocalizationManager.Localize( 110 /* No connection */ ) );
                        dialogbox.SetBodyText( LocalizationManager.Localize( 111 /* Oops! Please check your network connectivity. */ ) );
                        dialogbox.SetBtnText( LocalizationManager.Localize( 13 /* OK */ ) );
                        dialogbox.SetBtnCb( null ); // close
                    }, forceToLoad:true );
                }
            };

            UIEventListener.Get(m_buttonBill).onClickGameObject = (e) =>
            {
                if( Tools.Network.CheckNetwork() )
                {
                    Services.Get<EventManager>().SendEvent( (int)EGameEvents.OPEN_COIN_SHOP, ELNONEX.RB.Data.IAPSettings.EProductType.Purchase );
                }
                else
                {
                    ManagerComponent<PopupManager>.Instance.LoadDialogBox( (dialogbox) =>
                    {
                        dialogbox.SetTitle( LocalizationManager.Localize( 110 /* No connection */ ) );
                        dialogbox.SetBodyText( LocalizationManager.Localize( 111 /* Oops! Please check your network connectivity. */ ) );
                        dialogbox.SetBtnText( LocalizationManager.Localize( 13 /* OK */ ) );
                        dialogbox.SetBtnCb( null ); // close
                    }, forceToLoad:true );
                }
            };
         
        }

        public override bool Visible
        {
            set
            {
                base.Visible = value;
                
                // Sets the base value first and then reads the getter, so the refresh runs only
                // when the screen reports itself visible.
                if( Visible )
                {
                    // Just in case, so we don't have to be sending the currency updated event everywhere (may change this in the future)
                    resetInfo();
                }
                
            }
        }

        public override void Destroy()
        {
            // Releases the listener and nulls it, so a second Destroy call skips this step.
            if( m_eventListener != null )
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }
            base.Destroy();
        }


        void resetInfo()
        {
            
            // Writes the local player's current Coin and Bill into the labels, which are found by
            // path under Root on each call.
            LocalPlayerCtrl localPlayer = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer( false );
            
            GameObject f_TextCoin = ELNONEX.Utils.GameObjectUtils.FindChildByPath(Root, "Currencies/Coin(Soft)/Value/Text");
            GameObject f_TextBill = ELNONEX.Utils.GameObjectUtils.FindChildByPath(Root, "Currencies/Bill(Hard)/Value/Text");
            
            f_TextCoin.GetComponent<TextMeshProUGUI>().text = localPlayer.Coin.ToString();
            f_TextBill.GetComponent<TextMeshProUGUI>().text = localPlayer.Bill.ToString();
        }

        public EventResult OnResultDone(object eventData)
        {
            resetInfo();
            return null;
        }

        public EventResult OnUpdateCurrencies( object p_eventData )
        {
            // Starts from the coin balance saved before the match. The coin label counts from
            // oldCoin to the current Coin over 1.5 seconds, ticking every 0.03 seconds after a
            // 0.3-second delay.
            int oldCoin = Services.Get<MainGameDataManager>().GetCoinBeforeMatch();
            int oldBill = Services.Get<MainGameDataManager>().GetBillBeforeMatch();

            TextMeshProUGUI coinText = GameObjectUtils.FindChildByPath( Root, "Currencies/Coin(Soft)/Value/Text").GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI f_TextBill = GameObjectUtils.FindChildByPath( Root, "Currencies/Bill(Hard)/Value/Text").GetComponent<TextMeshProUGUI>();

            LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer( false );

            new AnimNum( oldCoin, localPlayer.Coin, 1.5f, (p_val) =>
            {
                coinText.text = p_val.ToString();
            }, 0.03f, null, 0.3f );

            return null;
        }

        /// <summary>
        /// Counts an integer from begin to target by rescheduling itself on TimerManager every
        /// interval and passing each value to the callback. The finished callback runs once, after
        /// the last tick.
        /// </summary>
        public class AnimNum
        {
            private int beginNum;
            private int targetNum;
            private int curNum;
            private float duration;
            private float timePassed;
            private float _interval = 0.03f;
            private Action<int> numChangededCallback;
            private Action onFinishedCallback;
            public AnimNum( int begin, int target, float time, Action<int> callback, float interval = 0.03f, Action finishedCallback = null, float p_delay = 0f )
            {
                beginNum = begin;
                targetNum = target;
                duration = time;
                numChangededCallback = callback;
                _interval = interval;
                onFinishedCallback = finishedCallback;
                
                // With a positive delay the first tick is scheduled later; otherwise the chain
                // starts at once.
                if( p_delay > 0 )
                {
                    Services.Get<TimerManager>().Schedule( p_delay, (_)=>{ StartTimer(); });
                }
                else 
                {
                    StartTimer();
                }
            }
            
            public void StartTimer()
            {
                Services.Get<TimerManager>().Schedule( _interval, OnTimer );
            }
            
            
            
            void OnTimer( Timer timer )
            {
                timePassed += timer.TimePassed;
                // Linear interpolation by elapsed fraction, then floored. For example, begin 100,
                // target 250 and duration 1.5 give 100 + 150 * 0.4 = 160 at 0.6 seconds.
                curNum = Mathf.FloorToInt( beginNum + (targetNum - beginNum) * (timePassed /duration));
        
                // Keeps the value from passing the target in either direction. For example,
                // counting 250 down to 100 gives 90 at 1.6 seconds, which is raised to 100.
                if( beginNum > targetNum )
                {
                    curNum = Mathf.Max( curNum, targetNum );
                }
                else 
                {
                    curNum = Mathf.Min( curNum, targetNum );
                }
            
                if( numChangededCallback != null )
                    numChangededCallback( curNum );
        
                // Once the elapsed time reaches the duration, the clamped value equals the target,
                // so the final callback reports it and no further tick is scheduled.
                if( timePassed < duration )
                {
                    StartTimer();
                }
                else if( onFinishedCallback != null )
                {
                    onFinishedCallback();
                }
            }
        }
    }
}
