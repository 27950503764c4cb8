/*
 * Runs the tutorial as a queue of steps where only the head is live. The head is initialized when
 * it reaches the front, updated each frame, and destroyed and replaced when FTUE_NEXT_STEP
 * arrives. The constructor builds the queue, starts the first step, listens for that event and
 * creates the shared explosion and teleport objects. Destroy removes those objects and every step
 * still queued. The IGameFlowManager queries return fixed values.
 */
using System.Collections;
using System.Collections.Generic;
using ELNONEX.Event;
using static ELNONEX.RB.Enums;
using ELNONEX.Utils;
using ELNONEX.Service;
using ELNONEX.Joystick;
using ELNONEX.UI;
using ELNONEX.FTUE;

namespace ELNONEX.FTUE {
	public class FtueGameFlowManager : IGameFlowManager {
        public static int ftue_reward = 0;

        private GameEventListener m_eventListener;
		private Queue<BaseFtueStep> m_ftueSteps;

		public FtueGameFlowManager() {
            Initialize();

            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.FTUE_NEXT_STEP, OnFtueNextStep);

            //任何step都會取
            Services.Get<MainGameDataManager>().CreateFTUEExplosion();
            Services.Get<MainGameDataManager>().CreateFTUETeleport();
        }

		private void Initialize() {
            ftue_reward = 0;
			m_ftueSteps = new Queue<BaseFtueStep>();
			m_ftueSteps.Enqueue(new IntroduceStep());       //对白教学
			m_ftueSteps.Enqueue(new InitStep());            //载入动画
			m_ftueSteps.Enqueue(new GasStep());             //汽车前冲
			m_ftueSteps.Enqueue(new SteerStepSetup());      //汽车左右Setup
			m_ftueSteps.Enqueue(new SteerStep());           //汽车左右
			m_ftueSteps.Enqueue(new BoostStep());           //汽车氮气
			m_ftueSteps.Enqueue(new BallTeleportStep()); 	//足球传送
			m_ftueSteps.Enqueue(new CameraSwitchStep());    //切换镜头
			m_ftueSteps.Enqueue(new HitBallStep());			//撞击足球
			m_ftueSteps.Enqueue(new JumpStepSetup());		//跳跃Setup
			m_ftueSteps.Enqueue(new JumpStep());			//跳跃和滑行
			m_ftueSteps.Enqueue(new FlipStepSetup());		//翻滚Setup
			m_ftueSteps.Enqueue(new FlipStep());			//翻滚
			m_ftueSteps.Enqueue(new MovingFlipStep());      //动量翻滚
			m_ftueSteps.Enqueue(new AwardStep());           //领取新手奖励
			// Later steps are built now but stay inert until OnFtueNextStep brings each one to the
			// front.
			m_ftueSteps.Peek().Init();
		}

		public void Update(float deltaTime) {
			if(m_ftueSteps.Count > 0) { m_ftueSteps.Peek().Update(deltaTime); }
		}

		public void Destroy() {
            //任何step都會取
            Services.Get<MainGameDataManager>().DestroyFTUEExplosion();
            Services.Get<MainGameDataManager>().DestroyFTUETeleport();

            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }

			// Steps that were never initialized are destroyed too, so every Destroy must cope with
			// a SetupStep that never ran.
			while(m_ftueSteps.Count > 0) { m_ftueSteps.Dequeue().Destroy(); }
		}

		public GameStep GetCurrentStep() { return GameStep.None; }
		public void SetCurStep(GameStep newState) { }
		public int TimePassed() { return 0; }

        /// <summary>
        /// Example: with 15 steps queued, the first event destroys IntroduceStep and initializes
        /// InitStep, leaving 14. Once the queue is empty, further events do nothing.
        /// </summary>
        private EventResult OnFtueNextStep(object eventData) {
            if (m_ftueSteps.Count > 0) {
                m_ftueSteps.Dequeue().Destroy();
                if (m_ftueSteps.Count > 0) {
                    m_ftueSteps.Peek().Init();
                }
            }
            return null;
        }
    }
}
