/*
 * Turns a ScrollRect over a grid of pages into a horizontal pager that snaps to one page at a
 * time. A coroutine started from Start builds the layout two frames later: it counts the active
 * grid children as pages, sizes the content, computes one target x per page, hooks up the optional
 * buttons and rebuilds the page dots. Update tracks mouse drags, and on release FindTargetPosition
 * picks a page by flick speed or by nearest position. SelectPage is the single entry for changing
 * page: it starts a lerp that Update plays out on the content's anchored position, then refreshes
 * the dots and buttons and runs the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;

namespace UnityEngine.UI.Extension
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollRectSnapHorizontal : MonoBehaviour
    {
        [SerializeField] GridLayoutGroup _gridLayoutGroup;
        [Tooltip("(Optional)")][SerializeField] Button _rightButton;
        [Tooltip("(Optional)")][SerializeField] Button _leftButton;
        [Tooltip("(Optional)")][SerializeField] Transform _dotRoot;
        [Tooltip("(Optional)")][SerializeField] GameObject _dotTemplate;
        [SerializeField] float _lerpSpeed = 10;

        /// <summary>
        /// Drag state, kept only while dragging is allowed; _dragSpeed is horizontal mouse travel
        /// in pixels per second, so 300 px in 0.2 s gives 1500.
        /// </summary>
        [Header("Drag Speed Detection")] bool _dragging = false;
        float _startDragPosition;
        float _dragTimer;
        float _dragSpeed;
        /// <summary>
        /// A release counts as a flick only when the drag speed reaches this value in either
        /// direction.
        /// </summary>
        [SerializeField] float _snapSpeed = 1000;

        /// <summary>
        /// _lerpTimer runs from 0 to 1 at _lerpSpeed per second, so the default of 10 finishes a
        /// snap in about 0.1 s.
        /// </summary>
        [Header("Lerp")] Vector2 _startPosition;
        Vector2 _targetPosition;
        float _lerpTimer;
        bool _lerping;

        [Header("Dot")] Dot[] _dots;

        ScrollRect _scrollRect;
        RectTransform _contentTrans;
        /// <summary>
        /// Target anchored x for each active page, indexed by page number.
        /// </summary>
        float[] _positions;
        int _currentPage = 0;
        int _maxPage = 0;

        Action m_onSelectPageCallback;

        /// <summary>
        /// Extra width added to the content after all page cells.
        /// </summary>
        int _padding = 0;
        bool _couldDrag = true;
        /// <summary>
        /// A page asked for before the first build; -1 means none, and the build then selects it
        /// instead of page 0.
        /// </summary>
        int _temppage = -1;

        public void SetCouldDrag(bool couldDrag)
        {
            _couldDrag = couldDrag;
        }

        public int GetCurrentPage()
        {
            return _currentPage;
        }

        /// <summary>
        /// Only active children are counted, so page n is the nth active child; an empty string
        /// comes back when no active child matches.
        /// </summary>
        public string GetCurrentPageName()
        {
            var pageCount = -1;
            for (int i = 0; i < _gridLayoutGroup.transform.childCount; ++i)
            {
                var child = _gridLayoutGroup.transform.GetChild(i).gameObject;
                if (child.activeSelf)
                {
                    ++pageCount;

                    if (pageCount == _currentPage)
                        return child.name;
                }
            }

            return string.Empty;
        }

        public void SetSelectPageCallback(Action callback)
        {
            m_onSelectPageCallback = callback;
        }

        public Transform GetPage(string name)
        {
            return _gridLayoutGroup.transform.Find(name);
        }

        void Start()
        {
            StartUpdateScrollRectSnap();
        }

        public void SetPadding(int padding)
        {
            _padding = padding;
        }

        public void StartUpdateScrollRectSnap()
        {
            // Stopping by name only stops coroutines started by name, so it is started by name
            // here as well.
            StopCoroutine("UpdateScrollRectSnap");
            StartCoroutine("UpdateScrollRectSnap");
        }

        System.Collections.IEnumerator UpdateScrollRectSnap()
        {
            // The build runs two end-of-frame waits after the start, so page counts and grid sizes
            // are read then, not when StartUpdateScrollRectSnap is called.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            _maxPage = 0;

            for (int i = 0; i < _gridLayoutGroup.transform.childCount; ++i)
            {
                if (_gridLayoutGroup.transform.GetChild(i).gameObject.activeSelf)
                {
                    _maxPage += 1;
                }
            }

            _scrollRect = GetComponent<ScrollRect>();
            _contentTrans = _scrollRect.content;
            // With 3 pages, cell width 200, spacing 20 and padding 0 the content becomes 660 wide.
            _contentTrans.sizeDelta = new Vector2(_maxPage * (_gridLayoutGroup.cellSize.x + _gridLayoutGroup.spacing.x) + _padding, _contentTrans.sizeDelta.y);
            // Reusing the old first position keeps page targets stable when a rebuild happens
            // while the content is scrolled away from page 0.
            float firstPosition = (null != _positions && _positions.Length > 0) ? _positions[0] : _contentTrans.anchoredPosition.x;
            _positions = new float[_maxPage];

            // With a first position of 0, cell width 200 and spacing 20, three pages get targets
            // 0, -220 and -440.
            for (int i = 0; i < _maxPage; i++)
            {
                // Each page is one cell plus spacing further left of the first page's x, taken
                // from the last build or else from the current anchored x.
                _positions[i] = firstPosition - (_gridLayoutGroup.cellSize.x + _gridLayoutGroup.spacing.x) * i;
            }

            if (null != _rightButton)
            {
                // The listener is removed before being added, so rebuilds keep a single one.
                _rightButton.onClick.RemoveListener(OnRightButtonClicked);
                _rightButton.onClick.AddListener(OnRightButtonClicked);
            }

            if (null != _leftButton)
            {
                _leftButton.onClick.RemoveListener(OnLeftButtonClicked);
                _leftButton.onClick.AddListener(OnLeftButtonClicked);
            }

            if (null != _dotRoot && null != _dotTemplate)
            {
                // Dots from an earlier build are destroyed so the indicator count matches the new
                // page count.
                if (null != _dots && _dots.Length > 0)
                {
                    for (int i = 0; i < _dots.Length; ++i)
                    {
                        Destroy(_dots[i].Root);
                    }
                }

                _dots = new Dot[_maxPage];

                GameObject dot = null;

                for (int i = 0; i < _maxPage; ++i)
                {
                    // Each dot is a copy of the template, parented under the dot root with its
                    // scale reset to one and made active.
                    dot = GameObject.Instantiate(_dotTemplate);
                    dot.transform.SetParent(_dotRoot);
                    dot.transform.localScale = Vector3.one;
                    dot.SetActive(true);
                    _dots[i] = new Dot(dot);
                }
            }

            if (_temppage != -1)
                SelectPage(_temppage);
            else
                SelectPage(0);
        }

        /// <summary>
        /// Page counts and positions only change after StartUpdateScrollRectSnap runs again.
        /// </summary>
        public void EnableAllPages()
        {
            for (int i = 0; i < _gridLayoutGroup.transform.childCount; i++)
            {
                _gridLayoutGroup.transform.GetChild(i).gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The index is a child index that counts inactive children too, not a page number; a
        /// rebuild is needed before paging reflects the change.
        /// </summary>
        public void SetPageDisable(int num)
        {
            if (num < 0 || num >= _gridLayoutGroup.transform.childCount)
                return;

            _gridLayoutGroup.transform.GetChild(num).gameObject.SetActive(false);
        }

        public void OnRightButtonClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4);
            SelectPage(_currentPage + 1);
        }

        public void OnLeftButtonClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4);
            SelectPage(_currentPage - 1);
        }

        void Update()
        {
            if (_couldDrag)
            {
                if (_dragging)
                {
                    _dragTimer += Time.deltaTime;
                }

                // A press anywhere on screen stops a running snap and starts timing a new drag
                // from the current mouse x.
                if (Input.GetMouseButtonDown(0))
                {
                    _lerping = false;
                    _dragging = true;
                    _dragTimer = 0;
                    _dragSpeed = 0;
                    _startDragPosition = Input.mousePosition.x;
                }

                if (Input.GetMouseButtonUp(0))
                {
                    _dragging = false;
                    _dragSpeed = (Input.mousePosition.x - _startDragPosition) / _dragTimer;
                    FindTargetPosition();
                }
            }

            if (_lerping)
            {
                _lerpTimer += Time.deltaTime * _lerpSpeed;

                // Inertia from the ScrollRect is cleared every frame of the snap so it does not
                // move the content against the lerp.
                if (_scrollRect != null)
                    _scrollRect.StopMovement();

                if (_contentTrans != null)
                {
                    _contentTrans.anchoredPosition = Vector2.Lerp(_startPosition, _targetPosition, _lerpTimer);
                }

                // When the lerp passes 1 the content is set exactly on the target, removing any
                // overshoot of the last step.
                if (_lerpTimer >= 1)
                {
                    _lerping = false;
                    _dragging = true;
                    _dragTimer = 0;
                    _dragSpeed = 0;

                    if (_contentTrans != null)
                        _contentTrans.anchoredPosition = _targetPosition;
                }
            }
        }

        /// <summary>
        /// A release within 0.3 s moves by speed: a fast drag to the right goes to the previous
        /// page, a fast drag to the left to the next, a slow one keeps the page. Longer drags pick
        /// the nearest page, scanning from page 0 and stopping at the first one that is not closer.
        /// From x -250 with targets 0, -220 and -440, page 1 is 30 away, page 2 is 190 away, so
        /// page 1 wins.
        /// </summary>
        void FindTargetPosition()
        {
            _startPosition = _contentTrans.anchoredPosition;

            if (_dragTimer <= 0.3f)
            {
                if (_dragSpeed >= _snapSpeed)
                {
                    // The page may step outside the valid range here; SelectPage clamps it.
                    --_currentPage;
                }
                else if (_dragSpeed <= -_snapSpeed)
                {
                    ++_currentPage;
                }
            }
            else
            {
                _currentPage = 0;

                for (int i = 1; i < _maxPage; ++i)
                {
                    if (Mathf.Abs(_startPosition.x - _positions[i]) < Mathf.Abs(_startPosition.x - _positions[_currentPage]))
                    {
                        _currentPage = i;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            SelectPage(_currentPage);
        }

        public void SelectPage(int page)
        {
            _lerpTimer = 0;
            _lerping = true;
            _currentPage = Mathf.Clamp(page, 0, _maxPage - 1);

            // Before the first build there is nothing to move, so the page is stored and the build
            // is started, which selects it when done.
            if (_scrollRect == null && _contentTrans == null)
            {
                _temppage = page;
                StartUpdateScrollRectSnap();
                return;
            }
            if (_positions.Length <= 0)
            {
                RiDebug.LogError("The ScrollView don't have any thing!");
                return;
            }

            // Only x changes during the snap; y keeps its current value.
            _startPosition = _contentTrans.anchoredPosition;
            _targetPosition = new Vector2(_positions[_currentPage], _startPosition.y);

            if (_dots != null)
            {
                for (int i = 0; i < _maxPage; ++i)
                {
                    _dots[i].SetOn(i == _currentPage);
                }
            }

            // The left button is hidden on the first page and the right button on the last.
            if (null != _leftButton)
                _leftButton.gameObject.SetActive(_currentPage != 0);

            if (null != _rightButton)
                _rightButton.gameObject.SetActive(_currentPage != _maxPage - 1);

            if (null != m_onSelectPageCallback)
                m_onSelectPageCallback();
        }

        /// <summary>
        /// Wraps one page indicator; its child named "On" is active only for the selected page.
        /// </summary>
        public class Dot
        {
            public Dot(GameObject root)
            {
                m_root = root;
                m_on = GameObjectUtils.FindChild(root, "On");
            }

            public GameObject Root
            {
                get
                {
                    return m_root;
                }
            }

            public void SetOn(bool value)
            {
                m_on.SetActive(value);
            }

            private GameObject m_root;
            private GameObject m_on;
        }
    }
}
