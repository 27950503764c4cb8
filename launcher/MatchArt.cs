// Unity's part that the match's prefabs hold and no file of the tree does: the ball prefab ("Model/Ball_Bullet") is
// tagged "Ball" and carries the ball's collision callback, and each car body prefab is tagged "Car" and carries the
// car's collision callback, so Bullet's contacts reach Ball and BulletVehicle. The car body holds its four wheel mounts
// (WheelRoot/WheelTrans*) at the corners of its hit box, and the arena (the object its ArenaController sits on) holds
// its ground, walls and roof, the two goals, each team's start positions and the boost node spots. The wheel tracks hold
// a marker a wheel, and the match's button screen its emoji picker, buttons and feed slots. Played by the host as the
// prefabs load.
using System.Reflection;
using BulletUnity;
using ELNONEX;
using ri.MainGame;
using UnityEngine;

namespace Launcher
{
    public static class MatchArt
    {
        public static void RegisterPrefabs()
        {
            Host.PrefabContent[typeof(Ball)] = component =>
            {
                component.gameObject.tag = TagContainer.BALL_TAG;
                component.gameObject.AddComponent<BulletBallCollisionCb>();
                // No car has touched the ball in the prefab: its last toucher is unset.
                ((Ball)component).m_lastCollideVehicle = null;
            };
            Host.PrefabContent[typeof(BulletVehicle)] = component =>
            {
                component.gameObject.tag = TagContainer.CAR_TAG;
                component.gameObject.AddComponent<BulletVehicleCollisionCb>();
                // The body's mass, and the wheel mounts, forward being +z, a little above the body's pivot (its centre
                // of mass, on which its hull stands); car_res_classification gives the wheels' radius and suspension.
                typeof(BRigidBody).GetField("_mass", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component.GetComponent<BRigidBody>(), 100f);
                var car = (BulletVehicle)component;
                car.frontLeftWheel = WheelMount(car, CarStructureName.WHEEL_FL_TRANS, new Vector3(-0.6f, 0.15f, 0.35f));
                car.frontRightWheel = WheelMount(car, CarStructureName.WHEEL_FR_TRANS, new Vector3(0.6f, 0.15f, 0.35f));
                car.rearLeftWheel = WheelMount(car, CarStructureName.WHEEL_RL_TRANS, new Vector3(-0.6f, 0.15f, -0.35f));
                car.rearRightWheel = WheelMount(car, CarStructureName.WHEEL_RR_TRANS, new Vector3(0.6f, 0.15f, -0.35f));
            };
            // The match's button screen holds its emoji quick chat: the picker's open and close buttons, the picker with its
            // four emoji and six text buttons, and the feed with its three message slots, each an EmojiView.
            Host.NamedPrefabContent["MainGameButtonScreen"] = screen =>
            {
                Child(screen.transform, "GroupEmoji");
                Child(screen.transform, "Button_EmojiOn");
                Child(screen.transform, "Button_EmojiOff");
                Transform picker = Child(screen.transform, "GroupEmojiButton");
                foreach (string button in new[] { "ButtonLike", "ButtonAngry", "ButtonCry", "ButtonHappy", "ButtonText1", "ButtonText2", "ButtonText3", "ButtonText4", "ButtonText5", "ButtonText6" })
                {
                    Child(picker, button);
                }
                Transform feed = Child(screen.transform, "GroupEmojiContents");
                for (int i = 0; i < 3; ++i)
                {
                    Child(feed, "Emoji" + i).gameObject.AddComponent<EmojiView>();
                }
            };
            // The wheel tracks' prefab holds a track marker for each wheel, in the order of the car's wheels (front right,
            // front left, rear right, rear left), which follows its wheel while the car drifts.
            Host.PrefabContent[typeof(WheelTracks)] = component =>
            {
                var tracks = (WheelTracks)component;
                string[] wheels = { "FR", "FL", "RR", "RL" };
                for (int i = 0; i < wheels.Length; ++i)
                {
                    tracks.wheelTrack[i] = Child(tracks.transform, "Track" + wheels[i]);
                }
            };
            // The arena prefab holds its ArenaController from the start: the match reads its start positions before it
            // asks for the controller.
            Host.NamedPrefabContent["Arena2_Bullet"] = arena => arena.AddComponent<ArenaController>();
            Host.PrefabContent[typeof(ArenaController)] = arena =>
            {
                // The ground: its top at y 0, where the cars start, on the layer of the arena's colliders.
                GameObject ground = Box(arena.transform, "Ground", new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 60f));
                ground.tag = "Ground";
                ground.layer = LayerMask.NameToLayer("ArenaCollider");
                ground.AddComponent<BCollisionObject>();
                // The walls and the roof round the field the ball's zones cover (x 15, z 21, under the ball's ceiling at
                // y 13); each end wall is open at its goal's mouth (9 wide, 4 high), whose net, as wide, ends at z 23
                // with the goal's zone.
                Wall(arena.transform, "WallLeft", new Vector3(-15.5f, 6.5f, 0f), new Vector3(1f, 13f, 50f));
                Wall(arena.transform, "WallRight", new Vector3(15.5f, 6.5f, 0f), new Vector3(1f, 13f, 50f));
                Wall(arena.transform, "Roof", new Vector3(0f, 13.5f, 0f), new Vector3(32f, 1f, 50f));
                foreach (float end in new[] { -1f, 1f })
                {
                    Wall(arena.transform, "WallEnd", new Vector3(-10f, 6.5f, end * 21.5f), new Vector3(11f, 13f, 1f));
                    Wall(arena.transform, "WallEnd", new Vector3(10f, 6.5f, end * 21.5f), new Vector3(11f, 13f, 1f));
                    Wall(arena.transform, "WallEnd", new Vector3(0f, 8.5f, end * 21.5f), new Vector3(9f, 9f, 1f));
                    Wall(arena.transform, "Net", new Vector3(0f, 6.5f, end * 23.5f), new Vector3(32f, 13f, 1f));
                    Wall(arena.transform, "Net", new Vector3(-5f, 6.5f, end * 22.5f), new Vector3(1f, 13f, 1f));
                    Wall(arena.transform, "Net", new Vector3(5f, 6.5f, end * 22.5f), new Vector3(1f, 13f, 1f));
                    // Curves (45 degree slopes) where the walls meet the ground beside the goal and in the corners.
                    Wall(arena.transform, "Curve", new Vector3(-10f, 0f, end * 21f), new Vector3(11f, 2f, 2f)).transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
                    Wall(arena.transform, "Curve", new Vector3(10f, 0f, end * 21f), new Vector3(11f, 2f, 2f)).transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
                    Wall(arena.transform, "Curve", new Vector3(-15f, 6.5f, end * 21f), new Vector3(3f, 13f, 3f)).transform.localRotation = Quaternion.Euler(0f, 45f, 0f);
                    Wall(arena.transform, "Curve", new Vector3(15f, 6.5f, end * 21f), new Vector3(3f, 13f, 3f)).transform.localRotation = Quaternion.Euler(0f, 45f, 0f);
                    Wall(arena.transform, "Curve", new Vector3(end * 15f, 0f, 0f), new Vector3(2f, 2f, 50f)).transform.localRotation = Quaternion.Euler(0f, 0f, 45f);
                }
                // The goals 40 apart (DoorManager's distance), each door's trigger in the net behind its goal line. Red
                // starts at -z facing +z and blue at +z facing -z (PreloadMainGameState), and the AI's zones put the
                // red goal at -z: so the door at +z is red's target (a ball in it scores for red), the one at -z blue's.
                Goal(arena.transform, "BlueGoal", 20f, TeamType.Red);
                Goal(arena.transform, "RedGoal", -20f, TeamType.Blue);
                // Each team's three start positions on its own half, where PreloadMainGameState puts the cars.
                Vector3[] starts = { new Vector3(0f, 0f, 4f), new Vector3(2f, 0f, 3.4f), new Vector3(-2f, 0f, 3.4f) };
                for (int i = 0; i < starts.Length; ++i)
                {
                    TeamPosition(arena.transform, "TeamPosBlue" + (i + 1), starts[i]);
                    TeamPosition(arena.transform, "TeamPosRed" + (i + 1), new Vector3(starts[i].x, 0f, -starts[i].z));
                }
                // The twelve boost node spots (Node1..Node12 under "BoostNodes", the object the controller hands on): the
                // tutorial puts Node8 at the centre and Node12 ahead of its start (0, 0, -6.5, facing +z); the others are
                // plain spots spread over both halves, inside the field.
                GameObject boostNodes = ((ArenaController)arena).GetBoostNodes();
                boostNodes.name = "BoostNodes";
                Vector3[] nodes =
                {
                    new Vector3(-12f, 0f, -14f), new Vector3(0f, 0f, -14f), new Vector3(12f, 0f, -14f), new Vector3(-10f, 0f, -3f),
                    new Vector3(10f, 0f, -3f), new Vector3(-12f, 0f, 0f), new Vector3(12f, 0f, 0f), Vector3.zero,
                    new Vector3(-10f, 0f, 3f), new Vector3(10f, 0f, 3f), new Vector3(0f, 0f, 14f), new Vector3(0f, 0f, -3f),
                };
                for (int i = 0; i < nodes.Length; ++i)
                {
                    var node = new GameObject("Node" + (i + 1));
                    node.transform.SetParent(boostNodes.transform, false);
                    node.transform.localPosition = nodes[i];
                }
            };
        }

        static Transform WheelMount(BulletVehicle car, string path, Vector3 position)
        {
            Transform mount = car.transform.Find(path);
            mount.localPosition = position;
            return mount;
        }

        static Transform Child(Transform parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent, false);
            return child.transform;
        }

        static void Goal(Transform arena, string name, float z, TeamType target)
        {
            var goal = new GameObject(name);
            goal.transform.SetParent(arena, false);
            goal.transform.localPosition = new Vector3(0f, 0f, z);
            GameObject door = Box(goal.transform, "Door", new Vector3(0f, 2f, Mathf.Sign(z) * 2.5f), new Vector3(9f, 4f, 2f));
            door.layer = LayerMask.NameToLayer("ArenaColliderDoor");
            Door trigger = door.AddComponent<Door>();
            typeof(Door).GetField("m_targetType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(trigger, target);
        }

        static GameObject Wall(Transform arena, string name, Vector3 position, Vector3 size)
        {
            GameObject wall = Box(arena, name, position, size);
            wall.tag = TagContainer.WALL_TAG;
            wall.layer = LayerMask.NameToLayer("ArenaCollider");
            wall.AddComponent<BCollisionObject>();
            return wall;
        }

        static void TeamPosition(Transform arena, string name, Vector3 position)
        {
            var start = new GameObject(name);
            start.tag = TagContainer.TEAM_POSITION_TAG;
            start.transform.SetParent(arena, false);
            start.transform.localPosition = position;
        }

        // A child object holding a box shape of this size (BBoxShape's unit box scaled).
        static GameObject Box(Transform parent, string name, Vector3 position, Vector3 size)
        {
            var box = new GameObject(name);
            box.transform.SetParent(parent, false);
            box.transform.localPosition = position;
            box.AddComponent<BBoxShape>().LocalScaling = size;
            return box;
        }
    }
}
