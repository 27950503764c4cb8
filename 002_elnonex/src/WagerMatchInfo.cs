/*
 * Fills a wager match panel from the stadium entry-fee record for one wager id. Every currency
 * icon gets the soft or hard currency sprite, and the two text fields show the entry cost and the
 * winnings.
 */
using ELNONEX;
using UnityEngine;
using UnityEngine.UI;
using static ELNONEX.RB.Consts;
using ELNONEX.UI;

public class WagerMatchInfo : MonoBehaviour
{
    public Image[] CurrencyImage;
    public RiText EntryText;
    public RiText WinCoinText;

    public WagerMatchInfo(){
    }
    
    public void Setup(int wagerId)
    {
        ri.StadiumDataService.EntryFeeData wgdata = ELNONEX.Utils.Services.Get<ri.StadiumDataService>().GetStadiumEntryFee(wagerId);
        // When the lookup returns null, nothing is changed, so the panel keeps whatever icons and
        // numbers it showed before.
        if (wgdata != null)
        {
            for (int i = 0; i < CurrencyImage.Length; ++i)
            {
                // A currency type other than Soft or Hard loads no sprite, so that icon keeps its
                // previous image.
                switch (wgdata.type) {
                    case Currency.Soft:
                        ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite("Currnecy_Silvers", "CommonUINewAtlas", CurrencyImage[i], "atlas_common", false);
                        break;
                    case Currency.Hard:
                        ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite("Currency_Gold", "CommonUINewAtlas", CurrencyImage[i], "atlas_common", false);
                        break;
                }
            }
            EntryText.text = wgdata.cost.ToString();
            WinCoinText.text = wgdata.win.ToString();
        }
    }
}
