/*
 * Per-player match data: the selected car id, the player name, and the topper and wheel SKUs.
 */
namespace ri.Data
{
	using System;
	using UnityEngine;

	[Serializable]
	public class MatchPlayerData
	{
		public int SelectCarId;

		public string PlayerName;

		public string SelectedTopperSku;

		public string SelectedWheelSku;
	}
}
