/*
 * Debug controls for tournament reward popups. The input field changes the car id passed to the
 * tier-reward popup, which defaults to "5C". The end-reward button installs a new fake
 * event-finish reward with 50 parts and a fixed gift id, then calls ShowEventEndUI.
 */
using UnityEngine;
using SimpleUnitTesting;

using ELNONEX;
using ELNONEX.Utils;

public class UnitTest_ShowEventsTierReward : BaseUnitTesting
{
    private string m_RewardCar = "5C";

    public UnitTest_ShowEventsTierReward()
    {
    }

    [TestInputField()]
    public void SetEventsTierRewardCar(string value)
    {
        m_RewardCar = value;
    }

    [TestButton()]
    public void ShowEventsTierReward()
    {
        PopupManager.Instance.ShowTournemanetCarReward(m_RewardCar);
    }

    [TestButton()]
    public void ShowEventsEndReward()
    {
        TournamentService tournamentSerivce = Services.Get<TournamentService>();
        tournamentSerivce.PlayerEventFinishReward = new TournamentService.EventFinishPlayerReward();
        tournamentSerivce.PlayerEventFinishReward.rewardData.PartsRewardNum = 50;
        tournamentSerivce.PlayerEventFinishReward.giftId = 40119;
        Services.Get<TournamentService>().ShowEventEndUI();
    }
}
