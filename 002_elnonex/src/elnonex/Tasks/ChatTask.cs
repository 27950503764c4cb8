/*
 * Hides the chat task while it is paused and shows it again on resume. Show, Update and Destroy
 * add nothing to the base Task behaviour.
 */
using UnityEngine;

namespace ELNONEX.Tasks {
    public class ChatTask : ELNONEX.StateManagement.Task {
        #region Constructors (1) 

        public ChatTask () {
        }

        #endregion Constructors 

        #region Methods (5) 

        /// <summary>
        /// Pausing and resuming toggle the Visible flag instead of calling Show.
        /// </summary>
        public override void Pause () {
            Visible = false;
        }

        public override void Resume () {
            Visible = true;
        }

        public override void Show (bool show) {
        }

        public override void Update (float deltaTime) {
        }

        public override void Destroy () {
            base.Destroy ();
        }

        #endregion Methods 
    }
}
