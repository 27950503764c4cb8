/*
 * Lists the stages of a game in order, None through GameOver, with implicit values 0 to 8.
 */
using UnityEngine;

namespace ELNONEX
{
namespace RB
{
    public class Enums
    {
        public enum GameStep
        {
            None,
            Init,
            Preparing,
            CountDownToStart,
            Playing,
            Scored,
            Replay,
            PreGameOver,
            GameOver
        }

    }

}
}
