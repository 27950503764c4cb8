/*
 * Debug buttons launch each local coin mini-game mode and then hide the debug UI.
 */
using SimpleUnitTesting;
using ELNONEX;
using ELNONEX.Utils;

public class UnitTest_CoinGame : BaseUnitTesting
{
	/// <summary>
	/// Starts the local game before hiding the debug UI; each button differs only in the GameMode
	/// passed in.
	/// </summary>
	void EnterGame(GameMode gameMode)
	{
		MiniGameService miniGameService = Services.Get<MiniGameService>();
		miniGameService.StartLocalGame(gameMode);
		ELNONEX.MainUiManager.Instance.HideScDebugUI();

	}
	[TestButton]
	public void EnterCoinGame1()
	{
		EnterGame (GameMode.CoinGame_1);
	}

	[TestButton]
	public void EnterCoinGame2()
	{
		EnterGame (GameMode.CoinGame_2);
	}

    [TestButton]
    public void EnterCoinGame3()
    {
        EnterGame(GameMode.CoinGame_3);
    }
}
