/*
 * Loads a ball indicator prefab asynchronously, and then each Update places it over the ball and
 * sizes its Shadow projector by the ball's height. Until the load callback has run, Update does
 * nothing and Root is null. Goal events hide the indicator, while game reset and replay start show
 * it again. Destroy removes the listener and the instance.
 */
using UnityEngine;
using ELNONEX;
using ELNONEX.Res;
using ELNONEX.Utils;
using ELNONEX.Event;

public class BallProjector : IUpdatable, IDestroyable
{
	const float MIN_HEIGHT = 0.5f;
	const float MAX_HEIGHT = 7.0f;
	const float MIN_ORTHOGRAPHIC_SIZE = 0.7f;
	const float MAX_ORTHOGRAPHIC_SIZE = 0.28f;

	GameObject m_root;
	public GameObject Root { get { return m_root; } }
	Transform m_transform;
	Transform m_ballTrans;
	GameEventListener m_eventListener;

	Projector m_projectorShadow;

	float m_lerp;

	public BallProjector(Transform ballTrans)
	{
		// The ball transform is passed as user data so the callback can keep it once the prefab is
		// ready.
		Services.Get<ResourceManager>().LoadBundleAssetAsync("Assets/Bundles/Prefabs/Ball/BallIndicator.prefab", "assets/bundles/prefabs/ball", OnLoadBallIndicator, ballTrans );
	}

	void OnLoadBallIndicator(AssetbundleAssets res, string assetName, object userData ) 
	{
		GameObject obj = res.asset as GameObject;
		if ( obj == null ) return;

        m_root = GameObject.Instantiate(obj);
        m_transform = m_root.transform;
        m_ballTrans = userData as Transform;

		m_projectorShadow = GameObjectUtils.GetChildComponentByPath<Projector>(m_root, "Shadow");

		m_eventListener = new GameEventListener();
		m_eventListener.ListenForEvent( EGameEvents.MainGame_Goal, (object data) => { m_root.SetActive(false); return null; } );
		m_eventListener.ListenForEvent(EGameEvents.MainGame_GameReset, (object data) => { m_root.SetActive(true); return null; });
		m_eventListener.ListenForEvent(EGameEvents.Replay_Start, (object data) => { m_root.SetActive(true); return null; } );
	}

	public void Update(float deltaTime)
	{
		if (m_transform == null || m_ballTrans == null || m_projectorShadow == null) return;
		// The indicator's height comes from the ball's scale, not from its position: a ball of x
		// scale 1 puts the indicator at y 4.
		m_transform.position = new Vector3( m_ballTrans.position.x, m_ballTrans.localScale.x * 2 + 2.0f, m_ballTrans.position.z );

		// Maps ball height 0.5 to 0 and 7.0 to 1, and Mathf.Lerp clamps anything outside that
		// range. A ball at y 3.75 gives 0.5 and a shadow size of 0.49, so the shadow shrinks from
		// 0.7 near the ground to 0.28 high up.
		m_lerp = (m_ballTrans.position.y - MIN_HEIGHT) / (MAX_HEIGHT-MIN_HEIGHT);

		m_projectorShadow.orthographicSize = Mathf.Lerp(MIN_ORTHOGRAPHIC_SIZE, MAX_ORTHOGRAPHIC_SIZE, m_lerp );
	}

	public void Destroy()
	{
		if (m_eventListener != null) { m_eventListener.Destroy(); m_eventListener = null; }
		GameObject.Destroy(m_root);
	}
}
