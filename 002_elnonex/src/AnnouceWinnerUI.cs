/*
 * Shows the end-of-match result screen and then hands off to settlement. Setting Visible to true
 * picks a result label and a light effect from the team scores and the local player's team, and
 * activates both under Root. It then starts two timers: at 1.5 seconds the particles of both
 * objects are paused, and at 3 seconds the continue button is activated. The chosen objects are
 * kept in fields so the pause callback can reach them. Clicking continue sends the game-settlement
 * event with the player stats.
 */
using ELNONEX;
using ELNONEX.UI;
using ri.MainGame;
using ELNONEX.Utils;
using ELNONEX.Event;
using UnityEngine;

public class AnnouceWinnerUI : ScreenBase
{
    /// <summary>
    /// Activated once the announcement ends, or straight away when no result can be chosen; its
    /// click sends the settlement event.
    /// </summary>
    private GameObject m_continueButton;

    /// <summary>
    /// Label and effect objects activated by the latest setup, kept so OnAnnouncePause can freeze
    /// their particles.
    /// </summary>
    private GameObject m_tempShow = null;
    private GameObject m_tempEffect = null;

    public AnnouceWinnerUI() : base()
    {
        LoadScreen("Assets/Bundles/UIPrefabs/AnnounceWinnerUI.prefab", CanvasType.Normal, true, "ui_announcewinner");
        m_continueButton = GameObjectUtils.FindChild(Root, "ContinueButton");
        UIEventListener.Get(m_continueButton).onClick = OnContinueButtonClicked;
        // Hidden right after loading. The setter runs the result setup only when set to true, so
        // nothing is scheduled at construction.
        Visible = false;
    }

    public override bool Visible
    {
        get
        {
            return base.Visible;
        }
        set
        {
            base.Visible = value;
            // Every assignment of true reruns the setup and schedules a fresh pair of timers.
            if (value)
            {
                SetupTextsAndShowEffect();
            }
        }
    }

    void SetupTextsAndShowEffect()
    {
        int destroyRedTeamNum = Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Red);
        int destroyBlueTeamNum = Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Blue);

        // Defaults, kept only in the disconnect branch when the player's team is neither Red nor
        // Blue.
        string showLabel = "victory_win_blue";
        string showEffect = "YellowLightJump_Win 2";

        // When this flag is set, the player's own team is shown as the winner without comparing
        // scores.
        if (Services.Get<MainGameDataManager>().IsPlayerDisconnect)
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_VICTORY_STRINGER, false);

            switch (Services.Get<MainGameDataManager>().m_RealPlayerTeamType)
            {
                case TeamType.Red:
                    // The Red team uses the orange label and the yellow effect; Blue uses the blue
                    // label and the blue effect.
                    showLabel = "victory_win_orange";
                    showEffect = "YellowLightJump_Win 2";
                    break;
                case TeamType.Blue:
                    showLabel = "victory_win_blue";
                    showEffect = "blueLightJump_Win 2";
                    break;
            }
        }
        else if (Services.Get<MainGameDataManager>().m_RealPlayerTeamType == TeamType.Red)
        {
            // For a Red player the scores decide: red 3, blue 1 shows the orange victory with the
            // victory sting, while red 1, blue 3 shows the orange loss with the blue effect.
            if (destroyRedTeamNum > destroyBlueTeamNum)
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_VICTORY_STRINGER, false);
                showLabel = "victory_win_orange";
                showEffect = "YellowLightJump_Win 2";             
            }
            else if (destroyRedTeamNum < destroyBlueTeamNum)
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_DEFEATED, false);
                showLabel = "lose_orange";
                showEffect = "blueLightJump_Win 2";                
            }
            else if(FtueStatus.ShouldStart())
            {
                // On a tie, a win is shown only while FtueStatus.ShouldStart() is true, and no
                // sound is played.
                showLabel = "victory_win_orange";
                showEffect = "YellowLightJump_Win 2";
            }
            else
            {
                // Any other tie logs an error and activates the continue button at once, skipping
                // the label, the effect and both timers.
                RiDebug.LogError("Impoosible situation, the 2 teams' scores are same");
                OnAnnounceFinished(null);
                return;
            }
        }
        else
        {
            // Any team other than Red takes this mirrored branch: red ahead means a blue loss
            // shown with the yellow effect.
            if (destroyRedTeamNum > destroyBlueTeamNum)
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_DEFEATED, false);
                showLabel = "lose_blue";
                showEffect = "YellowLightJump_Win 2";      
            }
            else if (destroyRedTeamNum < destroyBlueTeamNum)
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_VICTORY_STRINGER, false);
                showLabel = "victory_win_blue";
                showEffect = "blueLightJump_Win 2";
            }
            else if (FtueStatus.ShouldStart())
            {
                showLabel = "victory_win_blue";
                showEffect = "blueLightJump_Win 2";
            }
            else
            {
                RiDebug.LogError("Impoosible situation, the 2 teams' scores are same");
                OnAnnounceFinished(null);
                return;
            }

        }
        // The text camera clears to solid black behind the result.
        Camera _camera = GameObjectUtils.FindChildByPath(Root, "Camera_text").GetComponent<Camera>();
        _camera.clearFlags = CameraClearFlags.SolidColor;
        _camera.backgroundColor = Color.black;

        // The label and effect names double as child paths under Root, so each name must match an
        // object in the prefab.
        m_tempShow = GameObjectUtils.FindChildByPath(Root, showLabel);     
        m_tempEffect = GameObjectUtils.FindChildByPath(Root, showEffect);     

        m_tempShow.SetActive(true);
        m_tempEffect.SetActive(true);

        // Both delays count from this call: particles freeze at 1.5 seconds and the continue
        // button appears at 3 seconds.
        Services.Get<TimerManager>().Schedule(1.5f, OnAnnouncePause);
        Services.Get<TimerManager>().Schedule(3f, OnAnnounceFinished);
    }
    void OnAnnouncePause(Timer timer)
    {
        // Pausing leaves both particle sets frozen on screen rather than cleared.
        ParticleSystem[] particles = m_tempShow.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Pause();
        }
        particles = m_tempEffect.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Pause();
        }
    }
    /// <summary>
    /// Also called directly with a null timer on the tie path, so it must not read its argument.
    /// </summary>
    void OnAnnounceFinished(Timer timer)
    {
        m_continueButton.SetActive(true);
    }
    private void OnContinueButtonClicked()
    {
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false);
        // Settlement receives the current PlayerStatsResult.
        Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_GameSettlement, Services.Get<MainGameDataManager>().PlayerStatsResult);
    }
}
