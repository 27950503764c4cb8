/*
 * Updates the dedicated network client once per task update, when the service locator has one
 * registered. The other task hooks do nothing.
 */
using ELNONEX.StateManagement;
using ELNONEX.Utils;

namespace ELNONEX.Tasks
{
    public class DedicatedClientTask : Task
    {
        public DedicatedClientTask ()
        {
        }

        public override void Pause ()
        {
        }

        public override void Resume ()
        {
        }

        public override void Show(bool show)
        {
        }

        public override void Update(float deltaTime)
        {
            Networking.Client.DedicatedClient client = Services.Get<Networking.Client.DedicatedClient>();
            if (client != null) client.Update();
        }
    }
}
