/*
 * Wraps the status message prefab. The constructor loads it and looks up the icon, message text,
 * point text and the StatusMessageAnimation on the root. The setters fill those in before Show
 * activates the root, moves it to the last sibling and plays the animation. Stop only deactivates
 * the root.
 */
using ELNONEX;
using ELNONEX.RB.Data;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

public class StatusMessageUI : ScreenBase
{
    private Image icon;
    private Text statusMsg;
    private Text statusAddPoint;
    private RectTransform panel;
    private StatusMessageAnimation animation;

    public StatusMessageUI()
    {
        LoadScreen("Assets/Bundles/UIPrefabs/StatusMessageUI.prefab", CanvasType.Normal, true, "ui_statusmessage");
        icon = GameObjectUtils.GetChildComponent<Image>(Root, "Icon");
        statusMsg = GameObjectUtils.GetChildComponent<Text>(Root, "statusMessage");
        statusAddPoint = GameObjectUtils.GetChildComponent<Text>(Root, "statusPoint");
        animation = Root.GetComponent<StatusMessageAnimation>();
    }

    public void SetIcon(string imageName)
    {
        if (string.IsNullOrEmpty(imageName))
        {
            RiDebug.LogErrorFormat("the imageName = {0} is null or empty", imageName);
            return;
        }
        Services.Get<ResourceManager>().LoadSprite(imageName, GetAtlasName(imageName), icon, "ui_statusmessage"); 
    }

    private string GetAtlasName(string imageName)
    {
        // Only the first character picks the atlas, and the check is case-sensitive: "Boost" uses
        // StatusMessageAtlas_1, while "boost" or "Kill" use StatusMessageAtlas_2.
        char prefix = imageName[0];
        if (prefix == 'A' || prefix == 'B' || prefix == 'C' || prefix == 'D' || prefix == 'E' || prefix == 'F')
            return "StatusMessageAtlas_1";
        else    
            return "StatusMessageAtlas_2";        
	}

    public void SetMessage(int p_l10nId)
    {
        statusMsg.text = LocalizationManager.Localize( p_l10nId);
    }

    public void SetAddPoint(int addPoint)
    {
        // Single player outside career mode shows no points; otherwise 5 becomes "+5".
        if (Services.Get<NetworkDataManager>().IsSinglePlayer() && !Services.Get<CareerModeService>().IsCareerMode())
		{
			statusAddPoint.text = string.Empty;
		}
		else
		{
			statusAddPoint.text = string.Format("+{0}", addPoint);
		}
    }

    public void Show()
    {
        Root.SetActive(true);
        Root.transform.SetAsLastSibling();
        animation.Play();
    }

    public void Stop()
    {
        Root.SetActive(false);
    }
}
