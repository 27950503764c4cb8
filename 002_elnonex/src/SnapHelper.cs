/*
 * Turns a horizontally scrolling grid into a paged carousel that settles on one cell at a time.
 * Setup records one local x per visible child and moves to index 0. Update waits for a mouse
 * release, compares the grid's x at press and release, and tweens with iTween to the next,
 * previous or nearest snap position. While a snap started through SnapAndMoveToIndexEx runs,
 * m_stopUpdate blocks Update until iTween calls OnSnapComplete, which reports the index to the
 * snap-complete callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ELNONEX;
using ELNONEX.Utils;
[RequireComponent(typeof(GridLayoutGroup))]
public class SnapHelper : MonoBehaviour
{
    public delegate void MatchSelectionMovingCb(int p_index);

    private const string iTweenName = "__MatchSelectionUI_GridPagination";

    [SerializeField] private float       m_snapSpeed   = 800f;
    [SerializeField] private iTween.EaseType m_easetype = iTween.EaseType.easeInOutCirc;

	private GridLayoutGroup m_grid = null;
	private RectTransform   m_gridRect = null;
	[SerializeField]private ScrollRect m_scrollRect;
	
	private List<int>     m_snapPositions = new List<int>();
	private MatchSelectionMovingCb  m_snapCompleteCb        = null;
	private MatchSelectionMovingCb  m_gridMovingCb          = null;
    private MatchSelectionMovingCb  m_gridSnapIndexChangeCb = null;

	private Vector3 m_initPos;
	private float m_leftBoundPosX;
	private float m_rightBoundPosX;
    /// <summary>
    /// The page width spread over childCount+1 steps; a drag longer than this times m_xMag turns
    /// the page. Example: 3 children, cell 200, spacing 20 give bounds x+110 and x-660, so 770/4 =
    /// 192.5, and with m_xMag 0.1 a drag over 19.25 units changes the page.
    /// </summary>
    private float m_snapToNextDist;

	private bool m_canCalSpeed;
	private Vector3 m_gridPosWhenMouseDown;
	private Vector3 m_gridPosWhenMouseUp;
	[SerializeField]private float m_xMag = 0.1f;

	private bool m_stopUpdate = false;
	private int m_snapToIndex = 0;
    private int m_lastSnapIndex = -1;

    public void Setup( float p_parentSizeX, int p_offset=0)
    {
        m_snapPositions.Clear();

        m_grid = GetComponent<GridLayoutGroup>();
        m_gridRect = GetComponent<RectTransform>();
		if(null != m_grid && null != m_gridRect)
		{
			m_initPos = m_gridRect.localPosition;

			int childCount = GetVisibleChildCount();
			m_leftBoundPosX = m_initPos.x + (m_grid.cellSize.x + m_grid.spacing.x)/2f;
			m_rightBoundPosX = m_initPos.x - (m_grid.cellSize.x + m_grid.spacing.x) * childCount;
			m_snapToNextDist = Mathf.Abs(m_rightBoundPosX - m_leftBoundPosX) / (childCount+1);

			for(int i=0; i<childCount; i++)
			{
				// Centers cell i in the parent. With grid width 1000, parent 600, offset 0, cell
				// 200 and spacing 20, index 0 gives 800-100 = 700 and index 1 gives 800-300-20 =
				// 480, so positions step down by cell plus spacing; the int cast truncates.
				int posX = (int)(((m_gridRect.sizeDelta.x + p_parentSizeX) / 2) + p_offset - (m_grid.cellSize.x * (i+0.5f)) - (m_grid.spacing.x * i));
				m_snapPositions.Add(posX);
			}
		}

		SnapAndMoveToIndexEx(0);
    }

    public void SetSnapCompleteCb(MatchSelectionMovingCb p_cb)
    {
        m_snapCompleteCb = p_cb;
    }

    public void SetGridMovingCb(MatchSelectionMovingCb p_cb)
    {
        m_gridMovingCb = p_cb;
    }

    public void SetSnapIndexChangedCb( MatchSelectionMovingCb p_cb)
    {
        m_gridSnapIndexChangeCb = p_cb;
    }

    void Update()
    {
        if (MainUiManager.Instance.IsEventSystemActive() == false)
            return;
		
		if(m_stopUpdate)
			return;
		
		// slide 정지 후 이전에 움직인 위치와 비교하여 다음 혹은 이전 페이지로 이동한다.
		if(m_canCalSpeed)
		{
			// This block runs on the frame after the release, because the release check further
			// down sets m_canCalSpeed only after this point. A positive value means the grid moved
			// left, so the next index is shown.
			float posX = m_gridPosWhenMouseDown.x - m_gridPosWhenMouseUp.x;
			if(posX > m_snapToNextDist * m_xMag)
			{
				m_scrollRect.StopMovement();

				// At the last index, the index is pulled back one so that the +1 lands on the last
				// position again instead of running past the list.
				if(m_snapToIndex + 1 >= m_snapPositions.Count)
				{
					m_snapToIndex = m_snapPositions.Count - 2;
				}

				SnapAndMoveToIndex(m_snapToIndex + 1);
				m_canCalSpeed = false;
			}
			else if(posX < -m_snapToNextDist * m_xMag)
			{
				m_scrollRect.StopMovement();

				if(m_snapToIndex - 1 < 0)
				{
					m_snapToIndex = 1;
				}

				SnapAndMoveToIndex(m_snapToIndex - 1);
				m_canCalSpeed = false;
			}
			else
			{
				m_scrollRect.StopMovement();
				SnapToNearest();
				m_canCalSpeed = false;
			}
		}

        if (Input.GetMouseButtonUp(0))
        {
			m_canCalSpeed = true;
            if (null != m_gridRect)
            {
				m_gridPosWhenMouseUp = m_gridRect.localPosition;
            }
        }
		
		if (Input.GetMouseButtonDown(0))
		{
			// Clears a release that has not been evaluated yet, so pressing again right after a
			// release does not turn the page.
			m_canCalSpeed = false;

			//마우스 누르는순간 iTween에 의해 움직였다면 멈추기 
			if (null != m_gridRect)
			{
				iTween.StopByName(m_gridRect.gameObject, iTweenName);
			}
			
			//마우스 누르는 순간 위치 저장
			if (null != m_gridRect)
			{
				m_gridPosWhenMouseDown = m_gridRect.localPosition;
			}
		}

        if( null != m_gridMovingCb)
        {
            m_gridMovingCb( m_snapToIndex);
        }
        // m_lastSnapIndex starts at -1, so the first Update that gets here reports the index once.
        if( null != m_gridSnapIndexChangeCb && m_snapToIndex != m_lastSnapIndex)
        {
            m_gridSnapIndexChangeCb(m_snapToIndex);
            m_lastSnapIndex = m_snapToIndex;
        }
    }

    public int m_SnapToIndex
    {
        get {return m_snapToIndex;}
    }

	public void SnapToNearest()
	{
		if(null == m_gridRect || null == m_gridRect.transform)
			return;

		int toX = GetNearestPosX(m_gridRect.transform.localPosition.x, out m_snapToIndex);

		Hashtable ht = new Hashtable();
		ht.Add("name", iTweenName);
		ht.Add("x", toX);
		ht.Add("speed", m_snapSpeed);
		ht.Add("islocal", true);
		ht.Add("oncomplete", "OnSnapComplete");
		ht.Add("oncompletetarget", this.gameObject);
		ht.Add("easetype", m_easetype);
		iTween.MoveTo(m_gridRect.gameObject, ht);
	}

    /// <summary>
    /// Snap to the nearest value of the specified snap position index 
    /// </summary>
    /// <param name="p_index">P_index.</param>
    public void SnapToArenaIndex( int p_index)
    {
        if (p_index < 0 || p_index >= m_snapPositions.Count)
        {
            p_index = 0;
        }
        // An out-of-range index falls back to 0. The grid is placed on that position at once, and
        // SnapToNearest then sets m_snapToIndex from it.
        m_gridRect.transform.localPosition = new Vector3( m_snapPositions[p_index],
                                                          m_gridRect.transform.localPosition.y,
                                                          m_gridRect.transform.localPosition.z);
        SnapToNearest();
    }

	/// <summary>
	/// Snaps to the give position and fire the callback methods registered with it. 
	/// </summary>
	/// <param name="p_index">P_index.</param>
	/// <param name="p_immediate">If set to <c>true</c> p_immediate.</param>
	public void SnapAndMoveToIndexEx(int p_index, bool p_immediate = false)
	{
		// Blocks Update's drag handling until OnSnapComplete, so a release during the tween cannot
		// start another page move.
		m_stopUpdate = true;
		m_scrollRect.StopMovement();
		m_canCalSpeed = false;
		SnapAndMoveToIndex(p_index, p_immediate);
	}	

	private void SnapAndMoveToIndex(int p_index, bool p_immediate = false)
	{
		m_snapToIndex = p_index;

		Hashtable ht = new Hashtable();
		ht.Add("name", iTweenName);
		ht.Add("x", m_snapPositions[p_index]);
		if(p_immediate)
		{
			// Zero time makes iTween jump to the target; otherwise the duration follows from the
			// distance and m_snapSpeed.
			ht.Add("time", 0f);
		}
		else
		{
			ht.Add("speed", m_snapSpeed);
		}
		ht.Add("islocal", true);
		ht.Add("oncomplete", "OnSnapComplete");
		ht.Add("oncompletetarget", this.gameObject);
		ht.Add("easetype", m_easetype);
		iTween.MoveTo(m_gridRect.gameObject, ht);
	}

	public void OnSnapComplete()
    {
		m_stopUpdate = false;
		if(null != m_snapCompleteCb)
		{
            m_snapCompleteCb(m_snapToIndex);
        }
    }

	private int GetNearestPosX(float p_posX, out int p_index)
	{
		float dist = 10000000;
		p_index = 0;

		for(int i=0; i<m_snapPositions.Count; i++)
		{
			float newDist = Mathf.Abs(m_snapPositions[i] - p_posX);
			// The strict comparison keeps the lower index on ties.
			if(newDist < dist)
			{
				dist = newDist;
				p_index = i;
			}
		}

        return m_snapPositions[p_index];
	}

	private int GetVisibleChildCount()
	{
		int count = 0;
		for(int i=0; i<m_grid.transform.childCount; i++)
		{
			// Inactive children get no snap position, so hiding a cell removes its page.
			if(m_grid.transform.GetChild(i).gameObject.activeSelf)
			{
				count++;
			}
		}

		return count;
	}
}
