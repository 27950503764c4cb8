/*
 * Keeps one game flag at the world origin. The constructor replaces any flag held by
 * MainGameDataManager with a new instance of the prefab and resets its pose. Each
 * MainGame_GameReset event moves the flag back to the origin with identity rotation.
 */
using ri.MainGame;
using ELNONEX.RB;
using ELNONEX.RB.Data;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using ELNONEX.Event;

namespace ELNONEX.Tasks
{
    public class CreateGameFlagTask : Task
    {
        private const string PREFAB_PATH_FLAG = "Model/GameFlag";

        public CreateGameFlagTask()
        {
            CreateFlag();

            ResetFlag();

            ListenForEvent(EGameEvents.MainGame_GameReset, OnGameReset, true, 99);
        }

        private void CreateFlag()
        {
            // Any earlier flag is destroyed and cleared first, so only one flag exists after a
            // rebuild.
            if (null != Services.Get<MainGameDataManager>().Flag)
            {
                UnityEngine.Object.Destroy(Services.Get<MainGameDataManager>().Flag.gameObject);

                Services.Get<MainGameDataManager>().Flag = null;
            }
            UnityEngine.GameObject prefab = UnityEngine.Object.Instantiate(Services.Get<ResourceManager>().Load(PREFAB_PATH_FLAG)) as UnityEngine.GameObject;

            Services.Get<MainGameDataManager>().Flag = prefab.GetComponent<GameFlag>();

            // This is sent after the new flag is stored, so listeners already see it in
            // MainGameDataManager.
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_DestroyOldMapFinished, null);
        }

        private ELNONEX.Event.EventResult OnGameReset(object args)
        {
            ResetFlag();

            return null;
        }

        private void ResetFlag()
        {
            GameFlag flag = Services.Get<MainGameDataManager>().Flag;

            // Without a flag, the reset only logs an error and changes nothing.
            if (null == flag)
            {
                RiDebug.LogError("flag is null");

                return;
            }
            flag.transform.position = UnityEngine.Vector3.zero;

            flag.transform.rotation = UnityEngine.Quaternion.identity;
        }

        public override void Pause()
        {

        }

        public override void Resume()
        {

        }

        public override void Show(bool show)
        {

        }

        public override void Update(float deltaTime)
        {

        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
