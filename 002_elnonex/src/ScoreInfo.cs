/*
 * Pairs a team with a round number; the team starts as NONE.
 */
using UnityEngine;
using ri.MainGame;

public class ScoreInfo {
    public TeamType team = TeamType.NONE;
    public int round;

    public ScoreInfo() {
    }
}
