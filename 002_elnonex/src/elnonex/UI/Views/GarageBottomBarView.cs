/*
 * Presents the garage bottom bar as an IView: the transition methods show or hide it through
 * MainUiManager, and both outward transitions also turn off the cars and collection pages. Preload
 * runs TransitionOut straight away, so the bar starts hidden with its scroll disabled. The two
 * main page toggles share a click routine: selecting a tab that is still visible plays its effect,
 * locks both toggles until the effect's callback, and then hides the tab image by setting its
 * alpha to 0. Sub tabs are cloned from a template into a grid, and UpdateSubTabsGridSize
 * recomputes the grid width from the child count. Initial tags each purchase button with its
 * currency type, and the price setters show a button only for a positive price. Position getters
 * and setters and the animation wrappers expose the layout to outside code.
 */
namespace ELNONEX.UI.Views
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using ELNONEX.UI;
	using ELNONEX.Utils;

	public class GarageBottomBarView : MonoBehaviour, IView
	{
		/// <summary>
		/// Public so that code outside the view can locate the bar's prefab.
		/// </summary>
		public const string UI_PREFAB_PATH = "converted/GarageBottomBar.prefab";

		[SerializeField]
		[Header("Car Rarity Camera")]
		private GameObject				m_carRarityCamera;

		// ################ UI References - side tabs ################		
		[SerializeField]
		[Header("BottomBar")]
		private RectTransform			m_sideTabs;

		[SerializeField]
		private ToggleGroup				m_toggleGroup;
		[SerializeField]
		private GameObject 				m_closeBtn;
		[SerializeField]
		private RectTransform 			m_pageBg;
		/// <summary>
		/// Besides starting moves, this drives IsBarMoving, IsBarOpen and ResetAnimation.
		/// </summary>
		[SerializeField]
		private GarageSideBarAnimation	barAnimation;
		[SerializeField]
		private GarageSideBarAnimation	carPageAnimation;

		[SerializeField]
		private GarageSideBarAnimation	subTabAnimation;
		[SerializeField]
		private GameObject 				m_subTabTemplate;
		[SerializeField]
		private GameObject 				m_subTabParent;
		[SerializeField]
		private GridLayoutGroup			m_subTabGrid;
		[SerializeField]
		private RectTransform 			m_subTabGridBg;
		[SerializeField]
		private GameObject 				m_subTabBackButton;
		[SerializeField]
		private GameObject 				m_subTabModelName;
		[SerializeField]
		private Text 					m_subTabModelNameText;
		[SerializeField]
		private ToggleGroup				m_subToggleGroup;

		[SerializeField]
		private GameObject 				m_activeButton;

		[SerializeField]
		private GameObject 				m_sellButton;

		[SerializeField]
		private GameObject 				m_inUseImage;

		[SerializeField]
		private Text 					m_sellPriceText;

		[SerializeField]
		private GameObject 				m_previewText;

		[SerializeField]
		private ScrollRect 				m_scroll;
		//-------------------------------------------------------------

		// ################ UI References - gacha system ################
		[SerializeField]
		[Header("Lucky Gacha")]
		private GameObject m_luckyGachaButton;
		[SerializeField]
		private Image m_luckyGachaImage;
		//-------------------------------------------------------------

		// ################ UI References - car page ################
		[SerializeField]
		[Header("Cars")]
		private ScBtnEffect	m_carsTabEffect;
			
		[SerializeField]
		private Toggle		m_carPageToggle;
		//-------------------------------------------------------------

		// ################ UI References - collection page ################
		[SerializeField]
		[Header("Collection")]
		private ScBtnEffect	m_collectionTabEffect;

		[SerializeField]
		private Toggle		m_collectionPageToggle;
		//-------------------------------------------------------------

		// ################ UI References - pages ################
		[SerializeField]
		[Header("Pages")]
		private GarageCarsPage 			m_carsPage;

		[SerializeField]
		private GarageCollectionPage 	m_collectionsPage;
		//-------------------------------------------------------------

		// ################ UI References - purchase ################
		[SerializeField]
		[Header("Purchase")]
		private GameObject 				m_purchaseText;

		[SerializeField]
		private GameObject 				m_orText;

		[SerializeField]
		private GameObject 				m_softCurrencyBuyButton;

		[SerializeField]
		private Text 					m_softCurrencyText;

		[SerializeField]
		private GameObject 				m_partCurrencyBuyButton;

		[SerializeField]
		private Text 					m_partCurrencyText;

		[SerializeField]
		private GameObject 				m_hardCurrencyBuyButton;

		[SerializeField]
		private Text 					m_hardCurrencyText;

		[SerializeField]
		private GameObject 				m_IAPBuyButton;

		[SerializeField]
		private Text 					m_IAPPriceText;

		/// <summary>
		/// Main tab helpers reset by ResetToggles and ResetTogglesImage.
		/// </summary>
		[SerializeField]
		private ScTabBtnHelper[] m_toggles;

		/// <summary>
		/// Replaced wholesale by SetupSubToggles; the sub-toggle methods iterate it without a null
		/// check, so it must hold an array before they run.
		/// </summary>
		[SerializeField]
		private ScTabBtnHelper[] m_subToggles;

		//-------------------------------------------------------------

		public GarageCarsPage CarsPage { get{ return m_carsPage; } }

		public GarageCollectionPage CollectionPage { get{ return m_collectionsPage; } }

		/// <summary>
		/// Public and only null-checked in SetUpgradeButtonActive; the position, size and bias
		/// getters need it assigned.
		/// </summary>
		public GameObject m_upgradeButton;

		public void Preload( IViewDelegates.OnPreloaded callback = null )
		{
			// Preload hides the bar immediately, turning off both pages and the scroll, and only
			// then reports completion.
			TransitionOut( null );
		
			if( callback != null )
				callback();
		}

		public void Show() {
		}

		public void Close() {
		}

		public void Destroy()
		{
			UnityEngine.Object.Destroy( gameObject );
		}
		
		public void TransitionIn( IViewDelegates.TransitionDone callback = null )
		{
			MainUiManager.Instance.ShowUI( this.transform );
			// The scroll is enabled only while the bar is shown through TransitionIn;
			// TransitionOut disables it again.
			m_scroll.enabled = true;
			if( callback != null )
				callback();
		}
		
		public void TransitionOut( IViewDelegates.TransitionDone callback = null )
		{
			SetAllPagesActive( false );
			MainUiManager.Instance.HideUI( this.transform );
			m_scroll.enabled = false;
			if( callback != null )
				callback();
		}
		
		public void TransitionBackIn( IViewDelegates.TransitionDone callback )
		{
			// Unlike TransitionIn, the back transitions leave m_scroll.enabled unchanged.
			MainUiManager.Instance.ShowUI( this.transform );
			
			if( callback != null )
				callback();
		}
		
		public void TransitionBackOut( IViewDelegates.TransitionDone callback )
		{
			SetAllPagesActive( false );
			MainUiManager.Instance.HideUI( this.transform );
			
			if( callback != null )
				callback();
		}

		public void SetCarRarityCameraActive( bool active )
		{
			m_carRarityCamera.SetActive( active );
		}

		public void Initial()
		{
			// object toggle initial
			m_toggleGroup.SetAllTogglesOff();

			// car currency button initial
			RIButtonAction buttonAction;
			// Each currency button's EventData is set to its BuyCarCurrencyType, so the value read
			// back from a click identifies the currency; a button without RIButtonAction is
			// skipped.
			buttonAction = m_softCurrencyBuyButton.GetComponent< RIButtonAction >();
			if( null != buttonAction )
				buttonAction.EventData = GarageService.BuyCarCurrencyType.SoftCurrency;

			buttonAction = m_partCurrencyBuyButton.GetComponent< RIButtonAction >();
			if( null != buttonAction )
				buttonAction.EventData = GarageService.BuyCarCurrencyType.PartCurrency;

			buttonAction = m_hardCurrencyBuyButton.GetComponent< RIButtonAction >();
			if( null != buttonAction )
				buttonAction.EventData = GarageService.BuyCarCurrencyType.HardCurrency;

			buttonAction = m_IAPBuyButton.GetComponent< RIButtonAction >();
			if(null != buttonAction)
				buttonAction.EventData = GarageService.BuyCarCurrencyType.IAP;
		}

		// ########################### Setter ###########################
		public void SetSideTabsAnchoredPosition( Vector2 anchoredPosition )
		{
			m_sideTabs.anchoredPosition = anchoredPosition;
		}

		public Vector2 GetSideTabsAnchoredPosition()
		{
			return m_sideTabs.anchoredPosition;
		}

		public Vector3 GetSideTabsLocalPosition()
		{
			return m_sideTabs.localPosition;
		}

		public void SetCarPageAnchoredPosition( Vector2 anchoredPosition )
		{
			m_carsPage.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
		}

		public Vector2 GetCarPageAnchoredPosition()
		{
			return m_carsPage.GetComponent<RectTransform>().anchoredPosition;
		}

		public Vector3 GetCarPageLocalPosition()
		{
			return m_carsPage.GetComponent<RectTransform>().localPosition;
		}

		public void SetSubTabAnchoredPosition( Vector2 anchoredPosition )
		{
			m_subTabGrid.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
		}

		public Vector2 GetSubTabAnchoredPosition()
		{
			return m_subTabGrid.GetComponent<RectTransform>().anchoredPosition;
		}

		public Vector3 GetSubTabLocalPosition()
		{
			return m_subTabGrid.GetComponent<RectTransform>().localPosition;
		}

		// ########################### Animation ##########################
		public void ResetAnimation()
		{
			barAnimation.Reset();
		}
			
		public bool IsBarMoving()
		{
			return barAnimation.IsPlaying;
		}

		public bool IsBarOpen()
		{
			return barAnimation.IsOpen;
		}

		public void OnBarAnimationPlay( float posY, float duration )
		{
			barAnimation.Play_Y ( posY, duration );
		}

		public void OnCarPageAnimationPlay( float posY, float duration )
		{
			carPageAnimation.Play_Y ( posY, duration );
		}

		public void OnSubTabAnimationPlay( float posX, float duration )
		{
			subTabAnimation.Play_X ( posX, duration );
		}
		//-----------------------------------------------------------

		// ########################### Page toggle ##########################
		public void ResetToggles()
		{
			// Restores the unselected look: each helper is shown inactive, its image alpha goes
			// back to 1 (the click handlers hide a selected tab with alpha 0), and isOn is
			// cleared; every toggle object needs a Toggle component.
			m_toggleGroup.SetAllTogglesOff ();

			for (int i = 0; i < m_toggles.Length; i++) 
			{
				m_toggles[i].ShowActive (false);
				Image image = m_toggles [i].gameObject.GetComponent<Image> ();
				if (null != image)
					SetImageAlpha (image, 1.0f);
				Toggle toggle = m_toggles [i].gameObject.GetComponent<Toggle> ();
				toggle.isOn = false;
			}
		}

		/// <summary>
		/// Resets only the image alpha and leaves the toggle states and helpers untouched.
		/// </summary>
		public void ResetTogglesImage()
		{
			for (int i = 0; i < m_toggles.Length; i++) 
			{
				Image image = m_toggles [i].gameObject.GetComponent<Image> ();
				if (null != image)
					SetImageAlpha (image, 1.0f);
			}
		}

		public void SetupSubToggles( ScTabBtnHelper[] subToggles )
		{
			// Stores the caller's array reference itself, so later changes to that array are seen
			// here.
			m_subToggles = subToggles;
		}

		public void ResetSubToggles()
		{
			m_subToggleGroup.SetAllTogglesOff();

			for( int i = 0; i < m_subToggles.Length; i++ )
			{
				var toggle = m_subToggles[i].gameObject.GetComponent< Toggle >();
				m_subToggles[i].ShowActive( false );
				toggle.isOn = false;
			}
		}

		public void SetSubToggleActive( int index )
		{
			// Exactly one sub toggle ends up on; an index outside the array leaves all of them
			// off.
			m_subToggleGroup.SetAllTogglesOff();

			for( int i = 0; i < m_subToggles.Length; i++ )
			{
				if( i == index )
				{
					m_subToggles[i].ShowActive( true );
					var toggle = m_subToggles[i].gameObject.GetComponent< Toggle >();
					toggle.isOn = true;
				}
				else
				{
					m_subToggles[i].ShowActive( false );
					var toggle = m_subToggles[i].gameObject.GetComponent< Toggle >();
					toggle.isOn = false;
				}
			}
		}

		public bool GetSubToggleActive( int index )
		{
			// Only the upper bound is checked, so index must not be negative; a missing Toggle
			// counts as off.
			if( null != m_subToggles &&
			    m_subToggles.Length > index )
			{
				var toggle = m_subToggles[ index ].gameObject.GetComponent< Toggle >();
				return ( null != toggle ? toggle.isOn : false );
			}

			return false;
		}

		public void SetAllTogglesInteractable( bool isOn )
		{
			m_carPageToggle.interactable = isOn;
			m_collectionPageToggle.interactable = isOn;
		}

		public void SetCarPageToggleImage( float alpha )
		{
			Image image = m_carPageToggle.gameObject.GetComponent<Image> ();
			// Alpha 0 hides the car tab image and makes OnCarsPageTabClick skip its effect.
			SetImageAlpha (image, alpha);
		}

		/// <summary>
		/// Keeps the RGB channels and replaces only the alpha.
		/// </summary>
		private void SetImageAlpha( Image image, float value )
		{
			image.color = new Color (image.color.r, image.color.g, image.color.b, value);
		}

		public void OnCarsPageTabClick()
		{
			Image image = m_carPageToggle.gameObject.GetComponent<Image> ();

			// The effect plays only when the tab is on, its effect is not already showing, and the
			// image is still visible; the alpha is checked before it is set to 0 below, so the
			// first click (alpha 1) plays the effect and a repeat while the tab stays on (alpha 0)
			// does not.
			if (m_carPageToggle.isOn)
			{
				if (!m_carsTabEffect.m_IsShowing)
				{
					if( image.color.a > 0.0f )
					{
						// Both page toggles stay locked until the effect's registered callback
						// unlocks them, which blocks tab switches during the effect.
						SetPageTogglesInteractable( false );
						m_carsTabEffect.ShowEffect ();
						m_carsTabEffect.RegisterCb (() =>
						{
							SetPageTogglesInteractable (true);
						});							
					}
				}
			}

			// A selected tab hides its image with alpha 0 and a deselected tab shows it again with
			// alpha 1; this alpha is the state the check above relies on.
			if (m_carPageToggle.isOn) 
			{
				if (null != image) {
					SetImageAlpha (image, 0.0f);
				}
			}			
			else 
			{
				if (null != image) {
					SetImageAlpha (image, 1.0f);
				}
			}
		}

		public void OnCollectionsPageTabClick()
		{
			Image image = m_collectionPageToggle.gameObject.GetComponent<Image> ();

			// Mirrors OnCarsPageTabClick for the collection tab and its own effect.
			if (m_collectionPageToggle.isOn)
			{
				if( !m_collectionTabEffect.m_IsShowing )
				{
					if( image.color.a > 0.0f )
					{
						SetPageTogglesInteractable( false );					
						m_collectionTabEffect.ShowEffect ();
						m_collectionTabEffect.RegisterCb( () => 
						{
							SetPageTogglesInteractable (true);
						});	
					}
				}
			}

			if (m_collectionPageToggle.isOn) 
			{
				if (null != image) {
					SetImageAlpha (image, 0.0f);
				}
			}			
			else 
			{
				if (null != image) {
					SetImageAlpha (image, 1.0f);
				}
			}
		}
		//-----------------------------------------------------------

		// ########################### Page ##########################
		public void SetAllPagesActive( bool active )
		{
			m_carsPage.SetActive( active );
			m_collectionsPage.SetActive( active );
		}

		public void SetCarsPageActive( bool active )
		{
			m_carsPage.SetActive( active );
		}
	
		public void SetCollectionsPageActive( bool active )
		{
			m_collectionsPage.SetActive( active );
		}
		//-----------------------------------------------------------

		public bool IsTabEffectShowing()
		{
			// True while either tab effect is playing.
			return m_carsTabEffect.m_IsShowing || m_collectionTabEffect.m_IsShowing;
		}

		private void SetPageTogglesInteractable( bool p_interactable )
		{
			m_carPageToggle.interactable = p_interactable;
			m_collectionPageToggle.interactable = p_interactable;
		}

		// ####################### close  button #######################

		public void SetCloseButtonActive( bool active )
		{
			m_closeBtn.SetActive( active );
		}

		// ####################### sub tabs #######################

		public GameObject CreateSubTabs()
		{
			// The clone is created at the origin, and the transform settings below place it
			// relative to the grid.
			GameObject clone = GameObject.Instantiate( m_subTabTemplate, Vector3.zero, Quaternion.identity ) as GameObject;

			// SetParent keeps world position by default, so the local scale, position and rotation
			// are reset afterwards to give the grid a clean child.
			clone.transform.SetParent( m_subTabGrid.transform );
			clone.transform.localScale = Vector3.one;
			clone.transform.localPosition = Vector3.zero;
			clone.transform.localRotation = Quaternion.identity;

			// Activating the clone makes it show even if the template object is inactive.
			clone.gameObject.SetActive( true );

			return clone;
		}

		public void UpdateSubTabsGridSize()
		{
			GridLayoutGroup g = m_subTabGrid;
			RectTransform rt = m_subTabGrid.GetComponent<RectTransform>();

			if( null == g ||
			   	null == rt )
				return;
			
			// childCount includes every child of the grid, inactive ones too.
			int numTabs = m_subTabGrid.transform.childCount;
			// The sum is cast to int before multiplying: cell 300.5 plus spacing 20 gives 320, and
			// with 6 tabs the width is 1920.
			int width = (int)( g.cellSize.x + g.spacing.x ) * numTabs;
			// The width never drops below 1632; 3 tabs of 320 would give 960, which becomes 1632.
			float finalWidth = Mathf.Max( width, 1632 );

			// The background and the grid get the same width so the background always spans every
			// tab.
			m_subTabGridBg.sizeDelta = new Vector2( finalWidth, rt.sizeDelta.y );
			rt.sizeDelta = new Vector2( finalWidth, rt.sizeDelta.y );

			// The local y is set to the grid's own height, so a height of 200 gives y = 200; x and
			// z are kept.
			rt.localPosition = new Vector3(
				rt.localPosition.x,
				rt.sizeDelta.y,
				rt.localPosition.z );
		}

		public void SetSubTabGridToSlideIn()
		{
			RectTransform rt = m_subTabGrid.GetComponent<RectTransform>();
			Vector3 subTabGridLocalPos = rt.localPosition;
			// Sets x to half the grid width, so a width of 1920 gives x = 960.
			subTabGridLocalPos.x = (rt.sizeDelta.x / 2);
			rt.localPosition = subTabGridLocalPos;
		}

		public void SetSubTabScrollActive( bool active )
		{
			// The scroll change waits 0.3 seconds through TimerManager, and the closure captures
			// the requested value; nothing here cancels a change that is already scheduled.
			Services.Get<TimerManager>().Schedule ( 0.3f, delegate(Timer timerItem) {
				m_subTabParent.GetComponent<ScrollRect>().enabled = active;
			});
		}

		// ######################### Active button #########################
		public void ShowActiveButton( bool show )
		{
			m_activeButton.SetActive( show );
		}

		public void ShowInUseImage( bool show )
		{
			m_inUseImage.SetActive( show );
		}

		public void ShowSellButton( bool show )
		{
			m_sellButton.SetActive( show );
		}

		public void ShowPreviewText( bool show )
		{
			m_previewText.SetActive( show );
		}
		// ################################################################


		// ######################### Purchase text #########################
		public void ShowPurchaseText( bool show )
		{
			m_purchaseText.SetActive( show );
		}
		// ################################################################


		// ######################### "or" text #########################
		public void ShowOrText( bool show )
		{
			m_orText.SetActive( show );
		}
		// ################################################################

		// ######################### Gacha & Crate System ######################
		public void ShowGachaButton( bool show )
		{
			m_luckyGachaButton.SetActive( show );
		}

		public void SetGachaImage( string crateType )
		{
			ResourceManager resMgr = Services.Get<ResourceManager>();
			// The sprite name is built from the crate type, so "Gold" loads "Garage_GoldCrate"
			// from GarageBottomBarAtlas.
			resMgr.LoadSprite ("Garage_" + crateType + "Crate", "GarageBottomBarAtlas", m_luckyGachaImage, "ui_garage");
		}

		// == currency buy button ==
		public void SetSoftCurrencyBuyButton( int price )
		{
			// A price of 0 or less hides the button, but the text is still written; N0 uses the
			// current culture's digit grouping, so 12500 shows as "12,500" where the separator is
			// a comma.
			m_softCurrencyBuyButton.SetActive( price > 0 ? true : false );
			m_softCurrencyText.text = price.ToString( "N0" );
		}

		public void SetHardCurrencyBuyButton( int price )
		{
			m_hardCurrencyBuyButton.SetActive( price > 0 ? true : false );
			m_hardCurrencyText.text = price.ToString( "N0" );
		}

		public void SetPartCurrencyBuyButton( int price )
		{
			m_partCurrencyBuyButton.SetActive( price > 0 ? true : false );
			m_partCurrencyText.text = price.ToString( "N0" );
		}

		public void SetSoftCurrencyBuyButtonPosY( float posY )
		{
			// Only y changes; the current anchored x is kept.
			m_softCurrencyBuyButton.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (m_softCurrencyBuyButton.GetComponent<RectTransform> ().anchoredPosition.x, posY);
		}

		public void SetHardCurrencyBuyButtonPosY( float posY )
		{
			m_hardCurrencyBuyButton.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (m_hardCurrencyBuyButton.GetComponent<RectTransform> ().anchoredPosition.x, posY);
		}

		public void SetPartCurrencyBuyButtonPosY( float posY )
		{
			m_partCurrencyBuyButton.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (m_partCurrencyBuyButton.GetComponent<RectTransform> ().anchoredPosition.x, posY);
		}

		public void SetInUseImagePosY( float posY )
		{
			m_inUseImage.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (m_inUseImage.GetComponent<RectTransform> ().anchoredPosition.x, posY);
		}

		// == IAP buy button ==
		public void ShowIapBuyButton( bool show )
		{
			m_IAPBuyButton.SetActive( show );
		}
		public void SetIapBuyButtonPrice(float price)
		{
			// The price is formatted through a localized format string, so its layout follows the
			// current language.
			m_IAPPriceText.text = LocalizationManager.LocalizeFormat(188, price);
		}
		// ##################################################################
		public void SetSellPriceText( string price )
		{
			// The price is shown with a plus prefix, so "500" becomes "+ 500".
			m_sellPriceText.text = string.Format( "+ {0}", price);
		}	


		// ###################### Sub tab button ######################
		public void ShowSubTabBackButton( bool show )
		{
			m_subTabBackButton.SetActive( show );
		}

		public void ShowSubTabModelName( bool show )
		{
			m_subTabModelName.SetActive( show );
		}

		public void SetSubTabModelNameText( string text )
		{
			m_subTabModelNameText.text = text;
		}

		public void ShowSubTabGrid( bool show )
		{
			if( null != m_subTabGrid )
				m_subTabGrid.gameObject.SetActive( show );
		}
		//------------------------------------------------------------------------

		public void SetUpgradeButtonActive( bool active ) {
			// This is the only upgrade-button method that tolerates an unassigned button.
			if( m_upgradeButton != null )
				m_upgradeButton.SetActive(active);
		}

		public Vector3 GetUpgradeButtonPosition() {
			return m_upgradeButton.transform.position;
		}

		public Vector2 GetUpgradeButtonSize() {
			return m_upgradeButton.GetComponent<RectTransform>().sizeDelta;
		}

		public Vector3 GetUpgradeButtonBias() {
			// The result is the offset from the pivot to the rect's centre in local units: pivot
			// (0, 0) with size (200, 80) gives (100, 40), and a centred pivot gives zero.
			Vector2 buttonPivot = m_upgradeButton.GetComponent<RectTransform>().pivot;
			// The Vector3 is narrowed to a Vector2 here and widened back to a Vector3 with z = 0
			// on return.
			Vector2 bias = new Vector3(0.5f - buttonPivot.x, 0.5f - buttonPivot.y);
			bias.x *= GetUpgradeButtonSize().x;
			bias.y *= GetUpgradeButtonSize().y;
			return bias;
		}
	}
}
