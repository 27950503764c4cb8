/*
 * A toggle icon for one car model type. Setup parses the model name case-insensitively into
 * SkillCardService.CarModelType, then uses it to load the atlas sprite and the localized name.
 * Selecting the icon broadcasts GARAGE_UPDATE_CAR_MODEL with that name and plays the choice sound.
 * Enum.Parse throws on a name that doesn't match the enum, so Setup stops before storing the name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;

namespace ELNONEX.UI
{
    public class GarageCarModelIcon : MonoBehaviour
    {
        [SerializeField]
        Image m_nameImage;
       [SerializeField]
        Image m_carIcon;
        [SerializeField]
        GameObject m_OnImg;
        [SerializeField]
        GameObject m_OnImgMask;
        [SerializeField]
        Text m_nameText;
        [SerializeField]
        Text m_CarNumberText;


        /// <summary>
        /// Stored only after the icon and toggle are set up; OnClick sends it as the event payload.
        /// </summary>
        private string m_modelName;


        public void Setup(string modelName)
        {
            SetCarModelIcon(modelName);


            Toggle toggle = gameObject.GetComponent<Toggle>();
            if (null != toggle)
            {
                toggle.interactable = true;
            }

            m_modelName = modelName;
            m_nameText.text = GetCarTextureLocaliztionTextID(modelName);

        }


        public void OnClick(Toggle p_toggle)
        {
            if (p_toggle.isOn)
            {
                Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GARAGE_UPDATE_CAR_MODEL, m_modelName);
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CAR_CHOICE, loop: false);
            }
            else
            {
                // Turning the toggle off does nothing; the check only returns early for an
                // inactive object.
                if (!gameObject.activeSelf)
                {
                    return;
                }
            }
        }

        void RefreshCarPage()
        {
            Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GARAGE_REFRESH); //car count text should be up to date
            Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.SHOW_LOADING_SCREEN, false);
        }

        void OnDisable()
        {
            if (m_OnImgMask != null)
            {
                m_OnImgMask.SetActive(false);
            }
        }

        string GetCarTextureLocaliztionTextID(string vehicleTextureType)
        {
			SkillCardService.CarModelType carModel = (SkillCardService.CarModelType)Enum.Parse  (typeof(SkillCardService.CarModelType), vehicleTextureType,  true);
			return LocalizationManager.Localize(Services.Get<SkillCardService>().GetCarTypeLocalizationID(carModel));
        }


        /// <summary>
        /// Enum values without a case load no sprite, so the icon keeps whatever sprite it had.
        /// </summary>
        void SetCarModelIcon(string modelName)
        {
			SkillCardService.CarModelType carModel = (SkillCardService.CarModelType)Enum.Parse(typeof(SkillCardService.CarModelType), modelName, true);

			switch (carModel)
			{
				case SkillCardService.CarModelType.truck_A:
					Services.Get<ResourceManager>().LoadSprite("Trucks", "GarageCarModelIconAtlas", m_carIcon, "atlas");
					break;
				case SkillCardService.CarModelType.muscle_A:
					Services.Get<ResourceManager>().LoadSprite("Muscle", "GarageCarModelIconAtlas", m_carIcon, "atlas");
					break;
				case SkillCardService.CarModelType.sports_A:
					Services.Get<ResourceManager>().LoadSprite("Sports", "GarageCarModelIconAtlas", m_carIcon, "atlas");
					break;
				case SkillCardService.CarModelType.sports_B:
					Services.Get<ResourceManager>().LoadSprite("SuperSports", "GarageCarModelIconAtlas", m_carIcon, "atlas");
					break;
				case SkillCardService.CarModelType.van_A:
					Services.Get<ResourceManager>().LoadSprite("Vans", "GarageCarModelIconAtlas", m_carIcon, "atlas");
					break;
			}
        }

        /// <summary>
        /// Hides the count for zero or negative values but still writes the text, e.g. 3 gives
        /// "×3".
        /// </summary>
        public void SetCarNumberText(int num)
        {
            if (m_CarNumberText != null)
            {
                m_CarNumberText.gameObject.SetActive(num > 0);
                m_CarNumberText.text = "×" + num.ToString();
            }
        }
    }
}
