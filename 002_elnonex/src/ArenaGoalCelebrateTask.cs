/*
 * Spawns the selected stadium's goal celebration prefab when the task is built, and plays a red or
 * blue confetti clip when a goal event names the scoring team. Setup loads and clones the asset,
 * caches the children under its "Red" and "Blue" nodes, and publishes the celebration anchor
 * objects to MainGameDataManager. Replay start and replay loop reset events stop the animation and
 * deactivate those cached children, so confetti from the live goal is cleared when a replay runs.
 * Destroy removes the cloned root along with the task.
 */
using ELNONEX.StateManagement;
using UnityEngine;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;
using ri.MainGame;
using ELNONEX.RB.Data;
using ri;

public class ArenaGoalCelebrateTask : Task
{
    private Animation m_goalAnimation;
    private const string RED_ANIMATION = "RedConfettiAnimation";
    private const string BLUE_ANIMATION = "BlueConfettiAnimation";
    private GameObject m_root;
    private Transform[] m_redAnimationTransform;
    private Transform[] m_blueAnimationTransform;

    public ArenaGoalCelebrateTask()
    {
        this.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal, false);
        this.ListenForEvent(EGameEvents.Replay_Start, OnReplayStart, true);
        this.ListenForEvent(EGameEvents.Replay_LoopResetEffect, OnReplayStart, true);
        // Setup runs in the constructor, so the prefab and anchors exist before any goal event can
        // arrive.
        this.Setup();
    }

    public override void Pause()
    {
        this.Show(false);
    }

    public override void Resume()
    {
        this.Show(true);
    }

    /// <summary>
    /// Show is empty, so Pause and Resume have no visible effect on the celebration objects.
    /// </summary>
    public override void Show(bool show)
    {
    }

    public override void Update(float deltaTime)
    {
    }

    public override void Destroy()
    {
        base.Destroy();
        if (m_root != null)
        {
            GameObject.Destroy(m_root);
        }
    }

    private EventResult OnReplayStart(object eventData)
    {
        this.ResetGoalEffect();
        return null;
    }

    private void Setup()
    {
        StadiumGoalCelebrateData goalCelebrateData = Services.Get<StadiumDataService>().GetSelectedGoalCelebrateData();
        // Asset path and bundle come from the selected celebration data; the prefab is cloned so
        // this task owns the instance and can destroy it later.
        m_root = GameObject.Instantiate(Services.Get<ResourceManager>().Load(goalCelebrateData.assetPath, goalCelebrateData.assetBundle)) as GameObject;
        ApplyShader.ReassignShader(m_root);
        this.SetupAnimation(m_root);
        this.SetupDynamicObject(m_root);
    }

    private void SetupAnimation(GameObject root)
    {
        // Null when the root has no Animation component; StartGoalAnimation and ResetGoalEffect
        // both check for that before using it.
        m_goalAnimation = root.GetComponent<Animation>();

        GameObject red = GameObjectUtils.FindChildByPath(root, "Red");
        if (red != null)
        {
            // Only direct children are cached, not deeper descendants; the array stays null when
            // the node is absent, and ResetGoalEffect checks for that.
            m_redAnimationTransform = new Transform[red.transform.childCount];
            for (int i = 0; i < red.transform.childCount; ++i)
            {
                m_redAnimationTransform[i] = red.transform.GetChild(i);
            }
        }

        GameObject blue = GameObjectUtils.FindChildByPath(root, "Blue");
        if (blue != null)
        {
            m_blueAnimationTransform = new Transform[blue.transform.childCount];
            for (int i = 0; i < blue.transform.childCount; ++i)
            {
                m_blueAnimationTransform[i] = blue.transform.GetChild(i);
            }
        }
    }

    private void SetupDynamicObject(GameObject root)
    {
        // Team-specific anchors are looked up first.
        GameObject go = GameObjectUtils.FindChildByPath(root, "RedDynamicPosition");
        if (go != null)
        {
            Services.Get<MainGameDataManager>().GoalCelebrateRed = go;
        }

        go = GameObjectUtils.FindChildByPath(root, "BlueDynamicPosition");
        if (go != null)
        {
            Services.Get<MainGameDataManager>().GoalCelebrateBlue = go;
        }

        // The fallback depends only on the Blue lookup: when "BlueDynamicPosition" is missing,
        // both teams get "DynamicPosition", replacing any Red anchor found above, and both become
        // null if that node is missing too.
        if(go == null)
        {
            go = GameObjectUtils.FindChildByPath(root, "DynamicPosition");
            Services.Get<MainGameDataManager>().GoalCelebrateRed = go;
            Services.Get<MainGameDataManager>().GoalCelebrateBlue = go;
        }
    }

    private EventResult OnGoal(object data)
    {
        // Direct cast, so the goal event data must be an EventGoalData.
        GameEvents.EventGoalData goalData = (GameEvents.EventGoalData)data;
        this.StartGoalAnimation(goalData.GoalTeam);
        return null;
    }

    private void StartGoalAnimation(TeamType type)
    {
        if (m_goalAnimation != null)
        {
            // Any team value other than Red or Blue plays nothing.
            switch (type)
            {
                case TeamType.Red:
                    m_goalAnimation.Play(RED_ANIMATION);
                    break;
                case TeamType.Blue:
                    m_goalAnimation.Play(BLUE_ANIMATION);
                    break;
            }
        }
    }

    private void ResetGoalEffect()
    {
        if (m_goalAnimation != null)
        {
            // Stop halts every clip on the component; the cached children are then deactivated as
            // well.
            m_goalAnimation.Stop();
        }

        if (m_redAnimationTransform != null)
        {
            for (int i = 0; i < m_redAnimationTransform.Length; ++i)
            {
                m_redAnimationTransform[i].gameObject.SetActive(false);
            }
        }

        if (m_blueAnimationTransform != null)
        {
            for (int i = 0; i < m_blueAnimationTransform.Length; ++i)
            {
                m_blueAnimationTransform[i].gameObject.SetActive(false);
            }
        }
    }
}
