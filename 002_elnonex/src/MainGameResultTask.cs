/*
 * Shows the end-of-match result screen and fills both team scores from MainGameDataManager each
 * time it is shown. Pause and Resume hide and show it, and Destroy frees the screen before the
 * base task cleanup.
 */
using UnityEngine;
using ELNONEX.StateManagement;
using ELNONEX.UI;
using ELNONEX.Utils;
using ri.MainGame;

public class MainGameResultTask : Task
{
	GameResultUI m_screen;

	public MainGameResultTask()
	{
		m_screen = new GameResultUI();
	}

	public override void Pause()
	{
		Show(false);
	}

	public override void Resume()
	{
		Show(true);
	}

	public override void Show( bool show )
	{
		m_screen.Root.SetActive(show);
		if (show)
		{
			m_screen.SetScore(TeamType.Blue, Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Blue));
			m_screen.SetScore(TeamType.Red, Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Red));
		}
	}

	public override void Update(float deltaTime)
	{
	}
	
	public override void Destroy()
	{
		DestroyScreen();
		base.Destroy();
	}
	
	void DestroyScreen()
	{
		m_screen.Destroy();
		m_screen = null;
	}
}
