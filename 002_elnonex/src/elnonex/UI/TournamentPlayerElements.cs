/*
 * Holds inspector references for one tournament ranking row: rank text, head icon, name, tier
 * image, star count, visit button, background and frame.
 */
using ELNONEX;
using ELNONEX.UI;
using ELNONEX.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class TournamentPlayerElements : MonoBehaviour
    {
        public TextMeshProUGUI RankText;
        public HeadIconUI HeadIcon;
        public TextMeshProUGUI PlayerNameTxt;
        public Image TierImg;
        public TextMeshProUGUI StarNumTxt;
        public RIButtonAction VisitBtn;
        public Image BackGround;
        public Image Frame;
    }
}
