/*
 * Slides two UI bars across this element in opposite directions while they fade in and back out.
 * Awake caches the transforms and sizes both bars. PlayForward, called directly or through Play,
 * computes the paths and tweens a value from 0 to 1. Each tweened value goes to AnimationUpdate,
 * which sets color and position.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ButtonAnimation : MonoBehaviour {

	[SerializeField]
	private Image _upImage;

	[SerializeField]
	private Image _bottomImage;

	private RectTransform _myRectTransform;
	private RectTransform _upRectTrans;
	private RectTransform _bottomRectTrans;

	[SerializeField]
	private float _width = 120f;

	[SerializeField]
	private float _height = 10f;

	private Vector2 _upStartPosition;
	private Vector2 _upEndPosition;

	private Vector2 _bottomStartPosition;
	private Vector2 _bottomEndPosition;

	[SerializeField]
	private float _fadeIn = 0.25f;

	[SerializeField]
	private float _fadeOut = 0.75f;

	[SerializeField]
	private float _duration = 1f;

	private Color _colorWhite = Color.white;
	private Color _colorClear = Color.clear;

	#region Methods

	private void Awake () {

		// Get components
		_myRectTransform = GetComponent<RectTransform> ();
		_upRectTrans = _upImage.GetComponent<RectTransform> ();
		_bottomRectTrans = _bottomImage.GetComponent<RectTransform> ();

		// Set size
		_upRectTrans.sizeDelta = new Vector2 (_width, _height);
		_bottomRectTrans.sizeDelta = new Vector2 (_width, _height);
	}

	public void Play ( Toggle p_toggle ) {

		// Only switching the toggle on starts the animation; switching it off leaves any running
		// tween going.
		if ( p_toggle.isOn )
			PlayForward ();
	}


	public void PlayForward () {

		// Stopping first keeps a restart from running two tweens that fight over the same bars.
		iTween.Stop ( gameObject );

		// Up Image
		_upStartPosition = new Vector2 ( _myRectTransform.rect.width, 0f );
		// Paths use this rect's current width, e.g. width 300 moves the upper bar from x 300 to
		// -120 with the default _width.
		_upEndPosition = new Vector2 ( -_width, 0f );

		// Bottom Image
		_bottomStartPosition = new Vector2 ( -_myRectTransform.rect.width, 0f );
		_bottomEndPosition = new Vector2 ( _width, 0f );

		// iTween
		Hashtable l_hashtable = new Hashtable ();

		l_hashtable.Add ( "from", 0 );
		l_hashtable.Add ( "to", 1 );
		l_hashtable.Add ( "time", _duration );

		// iTween calls AnimationUpdate by name each frame, so renaming that method silently stops
		// the animation.
		l_hashtable.Add( "onupdate", "AnimationUpdate" );
		l_hashtable.Add( "onupdatetarget", gameObject );
		iTween.ValueTo ( gameObject, l_hashtable );
	}

	public void AnimationUpdate ( float value ) {

		// Between _fadeIn and _fadeOut the color stays white; with the defaults, 0.125 and 0.875
		// both give half alpha.
		if ( value <= _fadeIn) {

			_upImage.color = Color.Lerp ( _colorClear, _colorWhite, value / _fadeIn );
			_bottomImage.color = Color.Lerp ( _colorClear, _colorWhite, value / _fadeIn );

		} else if ( value >= _fadeOut ) {

			_upImage.color = Color.Lerp ( _colorWhite, _colorClear, ( value - _fadeOut ) / ( 1f - _fadeOut ) );
			_bottomImage.color = Color.Lerp ( _colorWhite, _colorClear, ( value - _fadeOut ) / ( 1f - _fadeOut ) );
		}

		_upRectTrans.anchoredPosition = Vector2.Lerp ( _upStartPosition, _upEndPosition, value );
		_bottomRectTrans.anchoredPosition = Vector2.Lerp ( _bottomStartPosition, _bottomEndPosition, value );
	}

	#endregion
}
