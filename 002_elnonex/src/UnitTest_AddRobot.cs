/*
 * A debug panel spawns test robot clients. A dropdown picks the match type and wager id, and an
 * input field sets how many robots to make. Pressing the button shuffles the pool of ids 1–200 and
 * takes the first N. It creates one robot at once, and each CreateRobot call schedules
 * StartCreateRobot 0.5 s later to create the next. The chain runs until m_tmpRobotIds is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.Event;

public class UnitTest_AddRobot : SimpleUnitTesting.BaseUnitTesting
{
	private const int MAX_ROBOT_ID = 200;
	/// <summary>
	/// Passed to every RobotClient.Init. It is 0 for quick and ranked matches, and one of three
	/// fixed ids for wager matches.
	/// </summary>
	private int m_wagerId;
	/// <summary>
	/// Read by AddRobot as N, the number of ids taken from the shuffled pool.
	/// </summary>
	private int m_defaultRobotCount = 1;

	private List<int> m_testRobotIds = new List<int>();
	/// <summary>
	/// Ids still waiting to be spawned by the timer chain; the first entry is consumed on each
	/// step.
	/// </summary>
	private List<int> m_tmpRobotIds = new List<int>();
	
	/// <summary>
	/// Fills the pool with 1..MAX_ROBOT_ID, so every id is positive and CreateRobot takes its
	/// spawning branch.
	/// </summary>
	void Start()
	{
		for (int i = 0; i < MAX_ROBOT_ID; i++)
		{
			m_testRobotIds.Add(i + 1);
		}
	}

	/// <summary>
	/// Sets the match type on ScDebugDataManager and stores the wager id for later robots. Text not
	/// listed in the attribute leaves both unchanged.
	/// </summary>
	[SimpleUnitTesting.TestDropdown("quick","ranked","wager_01","wager_02","wager_03")] 
	public void ChangeMatchType(Dropdown.OptionData data)
	{
		if (data.text == "quick") {
			Services.Get<ScDebugDataManager> ().RobotMatchType = NetworkDataManager.MatchMakingType.QUICK;
			m_wagerId = 0;
		}
		else if (data.text == "ranked") {
			Services.Get<ScDebugDataManager> ().RobotMatchType = NetworkDataManager.MatchMakingType.EVENT;
			m_wagerId = 0;
		} else if (data.text == "wager_01") {
			Services.Get<ScDebugDataManager> ().RobotMatchType = NetworkDataManager.MatchMakingType.WAGER;
			m_wagerId = 29;
		} else if (data.text == "wager_02") {
			Services.Get<ScDebugDataManager> ().RobotMatchType = NetworkDataManager.MatchMakingType.WAGER;
			m_wagerId = 30;
		} else if (data.text == "wager_03") {
			Services.Get<ScDebugDataManager> ().RobotMatchType = NetworkDataManager.MatchMakingType.WAGER;
			m_wagerId = 31;
		}
	}
	
	[SimpleUnitTesting.TestInputField]
	public void SetRobotCount(string value)
	{
		// A failed parse sets the count to 0, which AddRobot then refuses.
		int.TryParse(value, out m_defaultRobotCount);
		Services.Get<ScDebugDataManager> ().RobotTeamCount = m_defaultRobotCount;
	}

	[SimpleUnitTesting.TestButton]
	public void AddRobot() {

		if (m_defaultRobotCount <= 0) {
			RiDebug.LogError ("no robot count insert");
			return;
		}
		// Shuffle reorders m_testRobotIds in place and returns that same list, so the pool order
		// carries over between presses.
		List<int> robotIds = Shuffle (m_testRobotIds);
		// GetRange throws if the count is above the pool size of 200. For example, a count of 3
		// might give [17, 4, 88]: 17 spawns now, 4 after 0.5 s, 88 after 1.0 s, and one last timer
		// finds the list empty.
		m_tmpRobotIds = robotIds.GetRange (0, m_defaultRobotCount);

		CreateRobot (m_tmpRobotIds [0]);

		// Removal happens after CreateRobot has scheduled its timer; the timer fires 0.5 s later,
		// so the list is already trimmed by then.
		m_tmpRobotIds.RemoveAt (0);

		ELNONEX.MainUiManager.Instance.HideScDebugUI ();
		Services.Get<EventManager>().SendEvent(EGameEvents.Debug_CreateTestRobot, true, false);
	}


	private List<int> Shuffle(List<int> list)  
	{  
		// Fisher–Yates: walks n down from Count-1 and swaps slot n with a random slot in 0..n.
		System.Random rng = new System.Random();
		int n = list.Count;  
		while (n > 1) {  
			n--;  
			int k = rng.Next(n + 1);  
			int value = list[k];  
			list[k] = list[n];  
			list[n] = value;  
		}  
		return list;
	}  


	/// <summary>
	/// Timer callback: spawns the next pending id. CreateRobot then schedules this method again,
	/// which keeps the chain going.
	/// </summary>
	private void StartCreateRobot(Timer timer)
	{

		if (m_tmpRobotIds.Count <= 0) {
			return;
		}
		CreateRobot (m_tmpRobotIds [0]);
		m_tmpRobotIds.RemoveAt (0);
	}

	private void CreateRobot(int robotId)
	{
		RiDebug.LogError ("[RobotCient CreateRobot id = " + robotId);
		if (robotId > 0) {
                    

			GameObject robotObj = new GameObject ();
			RobotClient robot;
			robot = robotObj.AddComponent<RobotClient> ();

			robot.Init (robotId, m_wagerId);
			
			// The chain keeps itself alive: each spawned robot queues the next step.
			Services.Get<TimerManager>().Schedule(0.5f, this.StartCreateRobot);
		} else {
			Services.Get<EventManager>().SendEvent(EGameEvents.Debug_CreateTestRobot, false, false);
		}
	}
	
}
