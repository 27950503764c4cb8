/*
 * Wraps a lobby podium scene object, loaded asynchronously from an asset bundle, and exposes thin
 * commands over it: iTween-driven platform and camera moves, podium animator states, particle
 * toggles, loot crate display and animation, and the car name and purchase UI. m_lobbyPodium stays
 * null until the bundle callback inside Preload has run, so every method that reaches through it
 * needs Preload's callback to have fired first. TransitionIn and TransitionOut show or hide both
 * this view and the podium, while TransitionBackIn and TransitionBackOut toggle only this view's
 * own GameObject. Loot crate methods take an integer index matched against the gold, silver and
 * bronze constants, and log an error for any other value.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;

namespace ELNONEX.UI.Views
{
	public class VehicleShowPlatformView :  MonoBehaviour
	{
		/// <summary>
		/// Local position that ResetCameraPosition gives back to CarCameraForMove, undoing offsets
		/// left by the MoveCamera tweens.
		/// </summary>
		readonly Vector3 PLATFORM_CAMERA_POS = new Vector3(0.0f, 0.0f, 0.0f); 

		/*Path to the UI prefab that will be made into the object hierarchy*/
		public const string UI_PREFAB_PATH = "converted/VehicleShowPlatform.prefab";
		private const string LOOT_DROP_ANIMATION_STATE = "LootCrateDrop";
		private const string LOOT_OPEN_ANIMATION_STATE = "LootCrate_Open";
		/// <summary>
		/// Crate index values tested by every loot crate switch; any other integer reaches the
		/// default branch, which only logs.
		/// </summary>
		private const int GOLD_LOOT_CRATE = 3;
		private const int SILVER_LOOT_CRATE = 2;
		private const int BRONZE_LOOT_CRATE = 1;
		#region Serialize Field
		[SerializeField] private RectTransform m_leftAnchor;
		[SerializeField] private RectTransform m_rightAnchor;

		//car name ui
		[Header("CarNameUi")]
		[SerializeField] GameObject m_carNameFX;
		[SerializeField] RectTransform m_carNameTrans;
		[SerializeField] Text m_carName;
		[SerializeField] RectTransform m_carSubNameTrans;
		[SerializeField] Text m_carSubName;
		[SerializeField] GameObject[] m_carStars;
		//AddNewCar ui
		[Header("AddNewCarUi")]
		[SerializeField] GameObject m_addNewCarUI;
		[SerializeField] Button m_addCar;
		[SerializeField] Button m_expandGarge;
		[SerializeField] Button m_scrapCar;
		[SerializeField] Text m_titleText;
		[SerializeField] Text m_addDescText;
		[SerializeField] Text m_scrapCarDescText;
		[SerializeField] Image m_coinImage;
		[SerializeField] Image m_cashImage;
		[SerializeField] Text m_priceText;
		[SerializeField] Text m_scrapPriceText;
		[SerializeField] GameObject m_onImg;
		[SerializeField] Image m_whiteFill;
		/// <summary>
		/// The show and skin-change effects are null-checked before every use, so the prefab may
		/// leave these fields unassigned.
		/// </summary>
		[SerializeField] EffEctPass m_carShowEffect;
		[SerializeField] EffectCarSkinChange m_carChangeSkinEffect; 

		/// <summary>
		/// Root instance created in the Preload callback; this view owns it and destroys it in
		/// Destroy.
		/// </summary>
		private GameObject m_lobbyPodiumGameObject;
		private LobbyPodium m_lobbyPodium;

		#endregion Serialize Field



		/// <summary>
		/// Holds only the most recent white-fill tweener from PlayWhiteFill, so CloseLootCrate can
		/// stop it; a second PlayWhiteFill replaces the reference.
		/// </summary>
		private ELNONEX.Utils.RiLinearTweener tween;

		#region PRELOAD/CLEANUP
		/// <summary>
		/// Preload the specified callback.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
			// The view starts hidden and stays so until TransitionIn activates it.
			gameObject.SetActive(false);
			ELNONEX.Utils.Services.Get<ResourceManager>().LoadBundleAssetAsync(
				"Assets/Bundles/Arena/LobbyPodium.prefab",
				"lobbypodium",
				(assets, assetName, userData) => {
					// Runs when the bundle load completes, which can be after Preload has already
					// returned; the callback waits for it.
					m_lobbyPodiumGameObject = UnityEngine.Object.Instantiate(assets.asset) as GameObject;
					ApplyShader.ReassignShader (m_lobbyPodiumGameObject);
					m_lobbyPodium = m_lobbyPodiumGameObject.GetComponent<LobbyPodium> ();
					// The instance is created without a parent, so these local values also reset
					// its world pose to the origin with no rotation and unit scale.
					m_lobbyPodium.transform.localPosition = Vector3.zero;
					m_lobbyPodium.transform.localRotation = Quaternion.identity;
					m_lobbyPodium.transform.localScale =  Vector3.one;
					// The podium stays hidden until TransitionIn turns it on.
					m_lobbyPodiumGameObject.SetActive (false);
					// The callback fires only after m_lobbyPodium is assigned, so code it triggers
					// may use the podium methods.
					if (callback != null) { callback(); }
				},
				null
			);
		}

		/// <summary>
		/// Close this instance.
		/// </summary>
		public void Close()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Destroy this instance.
		/// </summary>
		public void Destroy()
		{
			// The podium is destroyed separately because it is a root object and is not a child of
			// this view.
			UnityEngine.Object.Destroy(m_lobbyPodiumGameObject);
			m_lobbyPodiumGameObject = null;
			m_lobbyPodium = null;

			UnityEngine.Object.Destroy(gameObject);
		}
		#endregion PRELOAD/CLEANUP

		#region TRANSITIONS
		/// <summary>
		/// Transitions the in.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void TransitionIn(IViewDelegates.TransitionDone callback = null)
		{
			gameObject.SetActive(true);
			MainUiManager.Instance.ShowUI(transform);
			// There is no null check here, so calling TransitionIn before Preload's callback has
			// run throws a NullReferenceException.
			m_lobbyPodiumGameObject.SetActive (true);
			if (callback != null) { callback(); }
		}

		/// <summary>
		/// Transitions the out.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void TransitionOut(IViewDelegates.TransitionDone callback = null)
		{
			gameObject.SetActive(false);
			MainUiManager.Instance.HideUI(transform);
			m_lobbyPodiumGameObject.SetActive (false);
			if (callback != null) { callback(); }
		}

		/// <summary>
		/// Unlike TransitionIn, this leaves the podium and MainUiManager untouched and only
		/// reactivates the view.
		/// </summary>
		public void TransitionBackIn(IViewDelegates.TransitionDone callback)
		{
			gameObject.SetActive(true);
			if(callback != null) { callback();}
		}

		public void TransitionBackOut(IViewDelegates.TransitionDone callback)
		{
			gameObject.SetActive(false);
			if(callback != null) { callback();}
		}
		#endregion TRANSITIONS

		#region  CAR_SHOW_PLATFORM
		public void SetPlatformRotation(Quaternion rot){
			m_lobbyPodium.Platform.transform.localRotation = rot;
		}

		public void RotatePlatform (float x, float y, float z)
		{
			m_lobbyPodium.Platform.transform.Rotate (x, y, z);
		}
		/// <summary>
		/// The tween is named "platformRotate" so DisablePlatformTween can stop it alone, and
		/// islocal makes the targets local Euler angles; for example, (0, 180, 0, 2) turns the
		/// platform to local y = 180 over 2 seconds.
		/// </summary>
		public void RotatePlatform_Tween (float rotX, float rotY, float rotZ, float time)
		{
			var tweenData = new Hashtable ();
			tweenData.Add ("name", "platformRotate");
			tweenData.Add ("time", time);
			tweenData.Add ("islocal", true);
			tweenData.Add ("x", rotX);
			tweenData.Add ("y", rotY);
			tweenData.Add ("z", rotZ);


			iTween.RotateTo (m_lobbyPodium.Platform, tweenData);
		}

		public void DisablePlatformTween() {
			// Stops only the tween named "platformRotate"; the camera tweens are unnamed and keep
			// running.
			iTween.StopByName (m_lobbyPodium.Platform, "platformRotate");
		}

		/// <summary>
		/// Gets the platform euler angles.
		/// </summary>
		/// <returns>The platform euler angles.</returns>
		public Vector3 GetPlatformEulerAngles() {
			// Unity reports these angles in the 0 to 360 range, so a rotation set as -90 reads
			// back as 270.
			return m_lobbyPodium.Platform.transform.localEulerAngles;
		}
			

		public Vector3 GetCarModelRootPos () {
			return m_lobbyPodium.CarModelRoot.position;
		}
		#endregion  CAR_SHOW_PLATFORM

		#region ANIMATION_CAMERA
		/// <summary>
		/// Only the "x" key is given, so iTween leaves the camera's local y and z where they are;
		/// for example, MoveCameraX(2, 1) slides to local x = 2 over one second.
		/// </summary>
		public void MoveCameraX (float movePosX, float time)
		{
			var tweenData = new Hashtable ();
			tweenData.Add ("time", time);
			tweenData.Add ("islocal", true);
			tweenData.Add ("x", movePosX);

			iTween.MoveTo (m_lobbyPodium.CarCameraForMove, tweenData);
		}

		public void MoveCameraY (float movePosY, float time)
		{
			var tweenData = new Hashtable ();
			tweenData.Add ("time", time);
			tweenData.Add ("islocal", true);
			tweenData.Add ("y", movePosY);

			iTween.MoveTo (m_lobbyPodium.CarCameraForMove, tweenData);
		}

		/// <summary>
		/// Sets x and y together in one MoveTo, so both axes arrive at the same moment.
		/// </summary>
		public void MoveCameraPos (float movePosX, float movePosY, float time)
		{
			var tweenData = new Hashtable ();
			tweenData.Add ("time", time);
			tweenData.Add ("islocal", true);
			tweenData.Add ("x", movePosX);
			tweenData.Add ("y", movePosY);


			iTween.MoveTo (m_lobbyPodium.CarCameraForMove, tweenData);
		}

		public void MoveCameraRotation (float rotX, float rotY, float rotZ, float time) {
			var tweenData = new Hashtable ();
			tweenData.Add ("time", time);
			tweenData.Add ("islocal", true);
			tweenData.Add ("x", rotX);
			tweenData.Add ("y", rotY);
			tweenData.Add ("z", rotZ);

			iTween.RotateTo  (m_lobbyPodium.CarCameraForMove, tweenData);
		}

		/// <summary>
		/// Turns normal reflection on and back reflection off, then disables the platform animator
		/// before zeroing PodiumRotateParent's local rotation.
		/// </summary>
		public void ResetPodiumRotateParent() {
			m_lobbyPodium.NormalReflection.enabled=true;
			m_lobbyPodium.BackReflection.enabled=false;
			m_lobbyPodium.PlatformAnim.enabled=false;
			m_lobbyPodium.PodiumRotateParent.localEulerAngles=Vector3.zero;
		}

		public Transform GetPodiumCarRoot() {
			return m_lobbyPodium.PodiumCarRoot;
		}


		/// <summary>
		/// The animator is re-enabled on each call because ResetPodiumRotateParent and
		/// EnablePlarformAnim can leave it disabled.
		/// </summary>
		public void PlayPodiumRotateAnimation() {
			m_lobbyPodium.PlatformAnim.enabled=true;
			m_lobbyPodium.PlatformAnim.Play("Podium_Rotate");
		}
		
		public void PlayCarRasingAnim() {
			// Hides the camera anchor and turns on the wall and base lights for the rising
			// sequence.
			m_lobbyPodium.CarCameraAnchor.SetActive (false);
			m_lobbyPodium.WallLight.SetActive (true);
			m_lobbyPodium.BaseLight.SetActive (true);

			m_lobbyPodium.PlatformAnim.enabled=true;
			// Passing layer 0 and normalized time 0 restarts the state from its first frame even
			// if it is already playing.
			m_lobbyPodium.PlatformAnim.Play ("Podium_Rising", 0, 0f);

			// The fog root is activated before each entry in DarkFogs is played.
			m_lobbyPodium.DarkFogRoot.SetActive (true);
			for (int i = 0; i < m_lobbyPodium.DarkFogs.Length; i++) {
				m_lobbyPodium.DarkFogs [i].Play ();
			}
		}

		public void PlayCarRasingEndAnim() {
			// ResetCameraPosition runs first and disables CarCameraAnimator, so the camera sits at
			// its fixed pose while the podium ends.
			ResetCameraPosition ();
			m_lobbyPodium.WallLight.SetActive (false);
			m_lobbyPodium.BaseLight.SetActive (false);

			m_lobbyPodium.PlatformAnim.enabled=true;
			m_lobbyPodium.PlatformAnim.Play ("Podium_End", 0, 0f);
		}

		public void SetCameraAnchorActive(bool active) {
			m_lobbyPodium.CarCameraAnchor.SetActive (active);
		}

		public void EnablePlarformAnim(bool enable) {
            m_lobbyPodium.PlatformAnim.enabled = enable;
		}
		#endregion ANIMATION_CAMERA

		#region PARTICLE

		public void StopDarkFogs() {
			for (int i = 0; i < m_lobbyPodium.DarkFogs.Length; i++) {
				m_lobbyPodium.DarkFogs [i].Stop ();
			}
		}

		/// <summary>
		/// Shows or hides the three effect roots together; PlayCarWinParticle and
		/// PlayCarDropParticle later toggle single roots.
		/// </summary>
		public void VisibleAllParticles(bool visible) {
			m_lobbyPodium.StopRotateFX.SetActive (visible);
			m_lobbyPodium.DropCarEffect.SetActive (visible);
			m_lobbyPodium.DarkFogRoot.SetActive (visible);
		}

		/// <summary>
		/// Turning the object off and then on within one call restarts the effect even when it was
		/// already active.
		/// </summary>
		public void PlayCarWinParticle(){
			m_lobbyPodium.StopRotateFX.SetActive (false);
			m_lobbyPodium.StopRotateFX.SetActive (true);
		}

		public void PlayCarDropParticle(){
			m_lobbyPodium.DropCarEffect.SetActive (false);
			m_lobbyPodium.DropCarEffect.SetActive (true);
		}
		#endregion PARTICLE

		#region CAR_NAME
		public Vector2 GetCarNamePos()
		{
			return m_carNameTrans.anchoredPosition;
		}

		public void SetCarNameText(string text)
		{
			m_carName.text = GarageService.UppercaseFirst (text);
		}

		public void SetSubCarNameText(string text)
		{
			m_carSubName.text = GarageService.UppercaseFirst (text);
		}

		public void SetSubCarNameVisible(bool visible)
		{
			m_carSubNameTrans.gameObject.SetActive (visible);
		}

		public void SetSubCarNameSizeX(float sizeX)
		{
			m_carSubNameTrans.sizeDelta = new Vector2 (sizeX, m_carSubNameTrans.sizeDelta.y);
		}

		public void SetSubCarNameLocalPosX(float posX)
		{
			var pos = m_carSubNameTrans.localPosition;
			pos.x = posX;
			m_carSubNameTrans.localPosition = pos;
		}

		public void SetSubCarNamePos(Vector2 pos)
		{
			m_carSubNameTrans.anchoredPosition = pos;
		}
		/// <summary>
		/// valueX is the absolute gap between the label's localPosition.x and anchoredPosition.x,
		/// and adding it turns the requested anchored x into the local x that the islocal MoveTo
		/// expects. With localPosition.x 120, anchoredPosition.x 20 and posX 50, valueX is 100 and
		/// the target is local x 150. Because of Abs, the offset is always added and never
		/// subtracted.
		/// </summary>
		public void PlayTrailNameTweening(float posX,float duration){

			var valueX = Mathf.Abs(m_carSubNameTrans.transform.localPosition.x - m_carSubNameTrans.anchoredPosition.x);

			posX += valueX;

			var tween_Data = new Hashtable();

			tween_Data.Add("x", posX);
			tween_Data.Add("time", duration);
			tween_Data.Add("islocal", true);

			iTween.MoveTo(m_carSubNameTrans.gameObject, tween_Data);
		}

		public void SetCarNamePos(Vector2 pos)
		{
			m_carNameTrans.anchoredPosition = pos;
		}
			
		/// <summary>
		/// preferredWidth reflects the label's current string, so it should be read after
		/// SetSubCarNameText.
		/// </summary>
		public float GetSunCarNameWidth()
		{
			return m_carSubName.preferredWidth;
		}

		public int GetCarStartsCount()
		{
			return m_carStars.Length;
		}

		/// <summary>
		/// idx indexes m_carStars directly and must lie in 0 to GetCarStartsCount() - 1, or the
		/// array access throws IndexOutOfRangeException.
		/// </summary>
		public void SetCarStarsActive(int idx, bool visible)
		{
			m_carStars[idx].SetActive(visible);
		}

		public void SetCarNameFxVisible(bool visible)
		{
			m_carNameFX.SetActive(visible);
		}
		public void SetCarSubNameAnchorMin(Vector2 anchorMin){
			m_carSubNameTrans.anchorMin = anchorMin;
		}

		public void SetCarSubNameAnchorMax(Vector2 anchorMax){
			m_carSubNameTrans.anchorMax = anchorMax;
		}

		public void SetCarSubNamePivot(Vector2 pivot){
			m_carSubNameTrans.pivot = pivot;
		}

		#endregion CAR_NAME

		#region NEW_CAR_UI
		public Vector3 GetLeftAnchorPos()
		{
			return m_leftAnchor.localPosition;
		}

		public Vector3 GetRightAnchorPos()
		{
			return m_rightAnchor.localPosition;
		}

		public void VisibleConfirmUI(bool visible)
		{
			m_addNewCarUI.SetActive(visible);
		}

		/// <summary>
		/// activeSelf reports the confirm UI's own flag, so it can be true while an inactive parent
		/// keeps it off screen.
		/// </summary>
		public bool IsConfirmUIShow()
		{
			return m_addNewCarUI.activeSelf;
		}

		public void VisibleCoinImg(bool visible)
		{
			m_coinImage.gameObject.SetActive(visible);
		}

		public void VisibleCashImg(bool visible)
		{
			m_cashImage.gameObject.SetActive(visible);
		}

		public void VisiblePriceTxt(bool visible)
		{
			m_priceText.gameObject.SetActive(visible);
		}

		public void SetPriceTxt(string text)
		{
			m_priceText.text = text;
		}

		public void VisibleScrapPriceTxt(bool visible)
		{
			m_scrapPriceText.gameObject.SetActive(visible);
		}

		public void SetScrapPriceTxt(string text)
		{
			m_scrapPriceText.text = text;
		}

		public void VisibleTitleTxt(bool visible)
		{
			m_titleText.gameObject.SetActive(visible);
		}

		public void SetTitleTxt(string text)
		{
			m_titleText.text = text;
		}

		public void VisibleAddDescTxt(bool visible)
		{
			m_addDescText.gameObject.SetActive(visible);
		}

		public void SetAddDescTxt(string text)
		{
			m_addDescText.text = text;
		}

		public void VisibleScrapCarDescTxt(bool visible)
		{
			m_scrapCarDescText.gameObject.SetActive(visible);
		}

		public void VisibleOnImg(bool visible)
		{
			m_onImg.SetActive(visible);
		}

		public void VisibleScrapCar(bool visible)
		{
			m_scrapCar.gameObject.SetActive(visible);
		}

		public void VisibleExpandGarage(bool visible)
		{
			m_expandGarge.gameObject.SetActive(visible);
		}

		public void VisibleAddCar(bool visible)
		{
			m_addCar.gameObject.SetActive(visible);
		}
		#endregion NEW_CAR_UI


		#region  CAMERA_ANIMATION_LOOT_BOX 

		public void ShowCameraShaking(float duration)
		{
			m_lobbyPodium.CameraShake.GarageShake(duration);
		}
		public void StopCameraShaking()
		{
			m_lobbyPodium.CameraShake.StopGarageShake();
		}
			

		/// <summary>
		/// Activates the crate root and a fully transparent white overlay, ready for PlayWhiteFill
		/// to raise its alpha. An unknown index still leaves the root and overlay active and only
		/// logs.
		/// </summary>
		public void ShowLootCrate(int crateIndex)
		{
			m_lobbyPodium.LootCrateRoot.SetActive (true);

			m_whiteFill.gameObject.SetActive (true);
			// Alpha 0 keeps the overlay invisible until PlayWhiteFill drives it.
			m_whiteFill.color = new Color (1f, 1f, 1f, 0f);

			switch(crateIndex)
			{
			case GOLD_LOOT_CRATE:
				m_lobbyPodium.GoldLootCrate.gameObject.SetActive (true);
				ApplyShader.ReassignShader (m_lobbyPodium.GoldLootCrate.gameObject);
				m_lobbyPodium.GoldWhiteFill.color = new Color (1f, 1f, 1f, 0f);
				break;

			case SILVER_LOOT_CRATE:
				m_lobbyPodium.SilverLootCrate.gameObject.SetActive (true);
				ApplyShader.ReassignShader (m_lobbyPodium.SilverLootCrate.gameObject);
				m_lobbyPodium.SilverWhiteFill.color = new Color (1f, 1f, 1f, 0f);
				break;

			case BRONZE_LOOT_CRATE:
				m_lobbyPodium.BronzeLootCrate.gameObject.SetActive (true);
				ApplyShader.ReassignShader (m_lobbyPodium.BronzeLootCrate.gameObject);
				m_lobbyPodium.BronzeWhiteFill.color = new Color (1f, 1f, 1f, 0f);
				break;

			default:
				Debug.LogError ("The crate index is wrong."); 
				break;
			}
		}

		/// <summary>
		/// Hides all three crates whichever one was shown, stops any running white-fill tween, and
		/// returns the overlay to inactive and transparent so the next ShowLootCrate starts clear.
		/// </summary>
		public void CloseLootCrate()
		{
			m_lobbyPodium.LootCrateRoot.SetActive (false);
			m_lobbyPodium.GoldLootCrate.gameObject.SetActive (false);
			m_lobbyPodium.SilverLootCrate.gameObject.SetActive (false);
			m_lobbyPodium.BronzeLootCrate.gameObject.SetActive (false);

			if (tween != null) { 
				tween.Stop (); 
			
			}
			m_whiteFill.gameObject.SetActive (false);
			m_whiteFill.color = new Color (1f, 1f, 1f, 0f);
		}

		/// <summary>
		/// Scales playback of the chosen crate's animator; for example, a speed of 0.5 plays its
		/// clips at half rate.
		/// </summary>
		public void SetCrateAnimatorSpeed(int crateIndex, float speed)
		{
			switch(crateIndex)
			{
			case GOLD_LOOT_CRATE:
				m_lobbyPodium.GoldLootCrateAnimator.speed = speed;
				break;

			case SILVER_LOOT_CRATE:
				m_lobbyPodium.SilverLootCrateAnimator.speed = speed;
				break;

			case BRONZE_LOOT_CRATE:
				m_lobbyPodium.BronzeLootCrateAnimator.speed = speed;
				break;

			default:
				Debug.LogError("The crate index is wrong : " + crateIndex); 
				break; 
			}
		}

		/// <summary>
		/// The crate's Animator is enabled first because ResetCameraShakeSetting disables it. An
		/// invalid index logs two errors, one from SetCrateAnimatorActive and one from this switch.
		/// </summary>
		public void PlayLootCrateAnimation(int crateIndex, string stateName)
		{
			SetCrateAnimatorActive(crateIndex, true);
			switch(crateIndex)
			{
			case GOLD_LOOT_CRATE:
				m_lobbyPodium.GoldLootCrateAnimator.Play (stateName);
				break;

			case SILVER_LOOT_CRATE:
				m_lobbyPodium.SilverLootCrateAnimator.Play (stateName);
				break;

			case BRONZE_LOOT_CRATE:
				m_lobbyPodium.BronzeLootCrateAnimator.Play (stateName);
				break;

			default:
				Debug.LogError("The crate index is wrong : " + crateIndex); 
				break;
			}
		}


		/// <summary>
		/// Disables the crate's Animator, then calls ResetCameraSetting on the CameraShake
		/// component of the same crate object. Each crate object must carry that component, or
		/// GetComponent returns null and the call throws.
		/// </summary>
		public void ResetCameraShakeSetting(int crateIndex)
		{
			SetCrateAnimatorActive(crateIndex, false);
			switch(crateIndex)
			{
			case GOLD_LOOT_CRATE:
				m_lobbyPodium.GoldLootCrate.gameObject.GetComponent<CameraShake>().ResetCameraSetting();
				break;

			case SILVER_LOOT_CRATE:
				m_lobbyPodium.SilverLootCrate.gameObject.GetComponent<CameraShake>().ResetCameraSetting();
				break;

			case BRONZE_LOOT_CRATE:
				m_lobbyPodium.BronzeLootCrate.gameObject.GetComponent<CameraShake>().ResetCameraSetting();
				break;

			default:
				Debug.LogError("The crate index is wrong : " + crateIndex); 
				break;
			}
		}

		/// <summary>
		/// Reads the Animator through GetComponent on the crate object itself each time it runs.
		/// </summary>
		private void SetCrateAnimatorActive(int index, bool active)
		{
			switch(index)
			{
			case GOLD_LOOT_CRATE:
				m_lobbyPodium.GoldLootCrate.gameObject.GetComponent<Animator>().enabled = active;
				break;

			case SILVER_LOOT_CRATE:
				m_lobbyPodium.SilverLootCrate.gameObject.GetComponent<Animator>().enabled = active;
				break;

			case BRONZE_LOOT_CRATE:
				m_lobbyPodium.BronzeLootCrate.gameObject.GetComponent<Animator>().enabled = active;
				break;

			default:
				Debug.LogError("The crate index is wrong : " + index); 
				break; 
			}
		}

		/// <summary>
		/// Each value the tweener produces becomes the alpha of an opaque-white colour on
		/// m_whiteFill; the tweener is kept in tween so CloseLootCrate can stop it.
		/// </summary>
		public void PlayWhiteFill(){
			
			tween = new RiLinearTweener(0f, 1f, 0.5f, 0f,(obj) => {
				var imageColor = new Color(1f, 1f, 1f, obj);
				m_whiteFill.color = imageColor;
			},0.03f);
		}

		/// <summary>
		/// The animator is disabled first so it cannot drive the anchor while it is placed by hand.
		/// CarCameraForMove then returns to PLATFORM_CAMERA_POS, undoing the MoveCamera tween
		/// offsets.
		/// </summary>
		public void ResetCameraPosition(){
			m_lobbyPodium.CarCameraAnimator.enabled = false;

			m_lobbyPodium.CarCameraAnchor.transform.localPosition = new Vector3 (11.791f, 0.917f, -2.767f);
			m_lobbyPodium.CarCameraAnchor.transform.localEulerAngles =  new Vector3 (9.3f, -58.3f, 0);

			m_lobbyPodium.CarCameraForMove.transform.localPosition = PLATFORM_CAMERA_POS;
		}

		/// <summary>
		/// Tiers 1, 2 and 3 restart the green, blue and purple effects, tiers 4 and 5 share gold,
		/// and 6 or any other value shows nothing. Effects started for other tiers stay on until
		/// HidePodiumFX.
		/// </summary>
		public void PlayPodiumFX(int carTier)
		{
			switch(carTier)
			{
			case 1:
				m_lobbyPodium.GreenPodiumFX.SetActive (false); 	
				m_lobbyPodium.GreenPodiumFX.SetActive (true); 
				break; 

			case 2:
				m_lobbyPodium.BluePodiumFX.SetActive (false); 	
				m_lobbyPodium.BluePodiumFX.SetActive (true); 
				break; 

			case 3:
				m_lobbyPodium.PurplePodiumFX.SetActive (false); 	
				m_lobbyPodium.PurplePodiumFX.SetActive (true); 
				break; 

			case 4: case 5:
				m_lobbyPodium.GoldPodiumFX.SetActive (false); 	
				m_lobbyPodium.GoldPodiumFX.SetActive (true); 
				break;

			case 6:
				//Empty Effect 
				break; 
			}
		}

		public void HidePodiumFX()
		{
			m_lobbyPodium.GreenPodiumFX.SetActive (false); 	
			m_lobbyPodium.BluePodiumFX.SetActive (false); 	
			m_lobbyPodium.PurplePodiumFX.SetActive (false); 	
			m_lobbyPodium.GoldPodiumFX.SetActive (false); 	
		}

		/// <summary>
		/// Each camera move re-enables the animator, because ResetCameraPosition leaves it
		/// disabled.
		/// </summary>
		public void MoveCameraToGarage(){
			m_lobbyPodium.CarCameraAnimator.enabled = true;
			m_lobbyPodium.CarCameraAnimator.Play ("LobbyToGarage");
		}

		public void MoveCameraToLobby(){
			m_lobbyPodium.CarCameraAnimator.enabled = true;
			m_lobbyPodium.CarCameraAnimator.Play ("GarageToLobby");
		}
		public void MoveCameraDirectToLobby()
		{
			m_lobbyPodium.CarCameraAnimator.enabled = true;
			m_lobbyPodium.CarCameraAnimator.Play ("DirectToLobby");
		}

		public void MoveCameraDirectToGarage()
		{
			m_lobbyPodium.CarCameraAnimator.enabled = true;
			m_lobbyPodium.CarCameraAnimator.Play ("DirectToGarage");
		}
		#endregion  GARAGE

		#region LOBBY_PLATFORM
		public void SetPodiumActive(bool active) {
			m_lobbyPodium.podium.SetActive (active);
		}
		/// <summary>
		/// A scene camera without a Kino.Bokeh component is skipped without error.
		/// </summary>
		public void EnableDoFEffect(bool enable) {
			var bokehComponent = m_lobbyPodium.SceneCamera.GetComponent<Kino.Bokeh> ();
			if (bokehComponent != null) {
				bokehComponent.enabled = enable;
			}
		}

		/// <summary>
		/// Unlike TransitionIn, this does nothing while the podium has not yet been instantiated.
		/// </summary>
		public void SetLobbyPodiumActive(bool active) {
			if (null != m_lobbyPodiumGameObject) {
				m_lobbyPodiumGameObject.SetActive (active);
			}
		}
		#endregion LOBBY_PLATFORM

		#region CAR_SHOW_EFFECT
		/// <summary>
		/// Needs a non-null carGo, whereas ShowCarShowEffect forwards carGo whatever its value.
		/// </summary>
		public void SetCarEffectComponent(GameObject carGo) {
			if (null != m_carShowEffect && carGo != null) {
				m_carShowEffect.Play (carGo);
			}
		}

		public void ShowCarShowEffect(GameObject carGo) {
			if (null != m_carShowEffect) {
				m_carShowEffect.Play (carGo);
			}
		}

		public void ResetCarEffect() {
			if (null != m_carShowEffect) {
				m_carShowEffect.Reset ();
			}
		}
		#endregion CAR_SHOW_EFFECT

		#region CAR_CHANGE_SKIN_EFFECT
		/// <summary>
		/// finishCb is forwarded to the effect; when m_carChangeSkinEffect is unassigned the
		/// callback never runs, so callers waiting on it do not proceed.
		/// </summary>
		public void PlayChangeSkinEffect(GameObject originalCar, GameObject newCar, Action finishCb = null) {
			if (null != m_carChangeSkinEffect) {
				m_carChangeSkinEffect.Play (originalCar, newCar, finishCb);
			}
		}

		public void ResetChangeSkinEffect() {
			if (null != m_carChangeSkinEffect) {
				m_carChangeSkinEffect.Reset ();
			}
		}
		#endregion CAR_CHANGE_SKIN_EFFECT
	}
}
