/*
 * Controls an exchange confirmation panel. Setters fill the title, description, both prices and
 * the icons, and Show or Hide slide the panel horizontally with iTween to x positions configured
 * on the elements. Pressing OK plays a purchase button effect, and the callback set with
 * SetOKBtnCb runs once the effect invokes it.
 */
using UnityEngine;
using System.Collections;
using ELNONEX.RB.Data;

namespace ELNONEX.UI
{
	public class ShoppingExchangeConfirm
	{
		private ShoppingExchangeElements m_uiEles;

		private UIEventListener.VoidDelegate m_okBtnCb;
		/// <summary>
		/// Built once in the constructor and reused by every Show and Hide; "islocal" makes x a
		/// local position and "name" labels the tween.
		/// </summary>
		private System.Collections.Hashtable m_showMoveArgs = new System.Collections.Hashtable();
		private System.Collections.Hashtable m_hideMoveArgs = new System.Collections.Hashtable();
		
		public ShoppingExchangeConfirm(ShoppingExchangeElements uiEles)
		{
			m_uiEles = uiEles;
			m_showMoveArgs.Add( "x", m_uiEles.ShowPosX );
			m_showMoveArgs.Add( "time", m_uiEles.MovePeriod );
			m_showMoveArgs.Add( "name", "ShowUi" );
			m_showMoveArgs.Add( "islocal", true );
			
			m_hideMoveArgs.Add( "x", m_uiEles.HidePosX );
			m_hideMoveArgs.Add( "time", m_uiEles.MovePeriod );
			m_hideMoveArgs.Add( "name", "HideUi" );
			m_hideMoveArgs.Add( "islocal", true );
			
			// Routes OK clicks to OnOkClick through UIEventListener, replacing any click handler
			// already on the button.
			UIEventListener.Get( m_uiEles.OKBtn ).onClick = OnOkClick;
		}
		
		public void OnOkClick ()
		{
			// Presses while the effect is still showing are ignored, so repeated taps during the
			// effect register nothing.
			if (!m_uiEles.PurchaseBtnEffect.m_IsShowing)
			{
				// The lambda reads m_okBtnCb when the effect calls it, so a callback set after the
				// tap still runs; a null callback is skipped.
				m_uiEles.PurchaseBtnEffect.RegisterCb( () => {
					if(m_okBtnCb != null)
						m_okBtnCb();
				});
				m_uiEles.PurchaseBtnEffect.ShowEffect();
			}
		}
		public void SetFirstPriceTxt(string getPrice)
		{
			m_uiEles.FirstPrice.text = getPrice;
		}
		
		public void SetSecondPriceTxt(string payPrice)
		{
			m_uiEles.SecondPrice.text = payPrice;
		}
		
		public void SetOKBtnCb(UIEventListener.VoidDelegate p_cb)
		{
			m_okBtnCb = p_cb;
		}
		
		public void SetTitle(string text)
		{
			m_uiEles.TitleText.text = text;
		}
		
		public void SetDescription(string text)
		{
			m_uiEles.DescriptionText.text = text;
		}
		
		public void SetIcons(IAPSettings.Setting setting)
		{
			// Item type enum values index into Icons; an out-of-range value leaves the previous
			// sprite in place.
			if((int)setting.purchaseEnumType < m_uiEles.Icons.Length)
			{
				m_uiEles.FirstIcon.sprite = m_uiEles.Icons[(int)setting.purchaseEnumType];
				m_uiEles.FirstIcon.SetNativeSize();
			}
			
			// The cost icon is hidden for None, but its sprite is still assigned below when None's
			// value falls inside the array.
			m_uiEles.SecondIcon.enabled = setting.costEnumType != IAPSettings.EItemType.None;
			if((int)setting.costEnumType < m_uiEles.Icons.Length)
			{
				m_uiEles.SecondIcon.sprite = m_uiEles.Icons[(int)setting.costEnumType];
				m_uiEles.SecondIcon.SetNativeSize();
			}
		}
		
		public void SetVisible(bool visible)
		{
			m_uiEles.gameObject.SetActive( visible );
		}
		
		public void Show ()
		{
			iTween.MoveTo( m_uiEles.gameObject, m_showMoveArgs );
		}
		
		public void Hide ()
		{
			iTween.MoveTo( m_uiEles.gameObject, m_hideMoveArgs );
		}
		
		
	}
}
