/*
 * PlayStuff starts the play animations by sending the OnPlay trigger to the three assigned
 * Animators in one call.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class MainUISequenceTest : MonoBehaviour
{
	public MainUISequenceTest()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void PlayStuff()
	{
		this.MainHud.SetTrigger("OnPlay");
		this.LobbyUI.SetTrigger("OnPlay");
		this.MainRankBar.SetTrigger("OnPlay");
	}

	public Animator MainHud;

	public Animator LobbyUI;

	public Animator MainRankBar;
}
