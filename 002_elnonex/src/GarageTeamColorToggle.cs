/*
 * Holds a team type, set in the Inspector, for a garage team-colour toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using ri.MainGame;

public class GarageTeamColorToggle : MonoBehaviour
{
	[SerializeField] private TeamType m_teamType;
	
	public TeamType m_TeamType
	{
		get { return m_teamType; }
	}
}
