/*
 * Holds inspector references for the tournament screen: the tier image and description, lists of
 * star images, star roots and star animators, the seasonal mission reward, the end-reward parts
 * count and the end-reward car name.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class TournamentUiElements : MonoBehaviour
    {
        [Header("Tier")]
        public Image TierImage;
        public TextMeshProUGUI TierDescTxt;

        public List<Image> StarOnImgs;
        public List<RectTransform> StarRoots;
        public List<Animator> StarAnims;

        [Header("SEASONAL REWARDS")]
        public GameObject MissionRewardRoot;
        public TextMeshProUGUI MissionRewardDescTxt;
        public TextMeshProUGUI MissionRewardNumTxt;

        public GameObject EndRewardPartsRoot;
        public TextMeshProUGUI EndRewardPartsCountTxt;

        [Header("Other")]
        public TextMeshProUGUI EndRewardCarNameTxt;
    }
}
