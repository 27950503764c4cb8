using ELNONEX;
using ELNONEX.Utils;
using TMPro;
using UnityEngine;

namespace ri.MainGame
{
    /// <summary>
    /// The in-match scoreboard popup (MatchScoreboardUI prefab): one row a car and team, with the
    /// player's name and match score. Setup refreshes the rows from the cars' stats each time it
    /// is opened.
    /// </summary>
    public class MatchScoreboardUI : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI[] m_redNames = new TextMeshProUGUI[0];
        [SerializeField]
        private TextMeshProUGUI[] m_redScores = new TextMeshProUGUI[0];
        [SerializeField]
        private TextMeshProUGUI[] m_blueNames = new TextMeshProUGUI[0];
        [SerializeField]
        private TextMeshProUGUI[] m_blueScores = new TextMeshProUGUI[0];

        public void Setup()
        {
            var vehicleManager = Services.Get<GameVehicleManager>();
            SetupTeam(vehicleManager.GetCarsByTeam(TeamType.Red), m_redNames, m_redScores);
            SetupTeam(vehicleManager.GetCarsByTeam(TeamType.Blue), m_blueNames, m_blueScores);
        }

        private void SetupTeam(BulletVehicle[] cars, TextMeshProUGUI[] names, TextMeshProUGUI[] scores)
        {
            for (int i = 0; i < names.Length && i < scores.Length; ++i)
            {
                bool hasCar = cars != null && i < cars.Length && cars[i] != null;
                names[i].text = hasCar ? cars[i].m_StatsData.name : string.Empty;
                scores[i].text = hasCar ? cars[i].m_StatsData.score.ToString() : string.Empty;
            }
        }
    }
}
