/*
 * Keeps a stack of active views and a table of preloaded views keyed by type, and runs transitions
 * between them as a small state machine. PreloadView creates a PreloadViewItem once per type and
 * queues callbacks while it loads. TransitionTo requires the controller to be idle, the type to be
 * loaded and not already stacked. Each view reports completion through OnTransitionDone, which
 * advances the state step by step. MainUiManager's event system is switched off when a transition
 * starts and back on when the state returns to Idle, so views must invoke the callback they are
 * given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ELNONEX.Utils;
/**
 * Manages how views are transitioned
 */
namespace ELNONEX.UI.Views {
	public class ViewController
	{
		private enum TransitionState
		{
			Idle,
			TransitioningIn,
			TransitioningOut,
			TransitioningBackOut,
			TransitioningBackIn
		}

		private Stack<IView> m_viewStack;
		private Dictionary<Type, PreloadViewItem> m_views;
		private IView m_nextView;
		private TransitionState m_state;

		public ViewController()
		{
			m_viewStack = new Stack<IView>();
			m_views = new Dictionary<Type, PreloadViewItem>();
		}

		/// <summary>
		/// A repeat call while loading appends its callback to the item; once loaded, the callback
		/// runs at once with its userData.
		/// </summary>
		public void PreloadView<T>(PreloadViewItem.OnFinished callback = null, object userData = null) where T : IView, new()
		{
			if(m_views.ContainsKey(typeof(T)))
			{
				var list = m_views[typeof(T)];
				switch(list.State)
				{
				case PreloadViewItem.LoadingState.Loaded:
					if(callback != null) { callback(userData); }
					break;
				case PreloadViewItem.LoadingState.Loading:
					list.AddCallback(callback, userData);
					break;
				case PreloadViewItem.LoadingState.NotLoaded:
					RiDebug.LogError("This should never happen. Someone added a view without first loading it!");
					break;
				}
			}
			else
			{
				var item = new PreloadViewItem();
				item.AddCallback(callback, userData);
				item.Load<T>();
				m_views[typeof(T)] = item;
			}
		}

		public T TransitionTo<T>() where T : IView
		{
			if(m_state != TransitionState.Idle)
			{
				RiDebug.LogErrorFormat("The game is already transitioning to another view, wait till that is done first.");
				return default(T);
			}

			if(!m_views.ContainsKey(typeof(T)))
			{
				RiDebug.LogErrorFormat("Can't show view {0} because it has not been preloaded!", typeof(T).ToString());
				return default(T);
			}

			var item = m_views[typeof(T)];
			if(item.State != PreloadViewItem.LoadingState.Loaded)
			{
				RiDebug.LogErrorFormat("Can't show view {0} because it has not been loaded yet!", typeof(T).ToString());
				return default(T);
			}

			var viewStack = m_viewStack.ToArray();
			for(int i = 0; i < viewStack.Length; i++)
			{
				// The is test also matches subclasses of T already on the stack.
				if(viewStack[i] is T)
				{
					RiDebug.LogErrorFormat("Can't show view {0} because it is already in the view stack!", typeof(T).ToString());
					return default(T);
				}
			}

			m_nextView = item.View;
			m_state = TransitionState.TransitioningIn;

			MainUiManager.Instance.DeactiveEventSystem();

			if(m_viewStack.Count == 0)
			{
				m_nextView.TransitionIn(OnTransitionDone);
			}
			else
			{
				// With a current view, that view transitions out first and OnTransitionDone then
				// brings in the new one. Tracing stack [A] with TransitionTo<B>: A.TransitionOut,
				// then B.TransitionIn, then B is pushed, giving [B, A].
				m_state = TransitionState.TransitioningOut;
				m_viewStack.Peek().TransitionOut(OnTransitionDone);
			}
	
			// Returns the view at once, before its transition in has finished.
			return (T)m_nextView;
		}

		public void TransitionBack()
		{
			if(m_state != TransitionState.Idle)
			{
				RiDebug.LogErrorFormat("The game is already transitioning to another view, wait till that is done first.");
				return;
			}

			// On an empty stack nothing happens and the state stays Idle.
			if(m_viewStack.Count > 0)
			{
				m_state = TransitionState.TransitioningBackOut;
				MainUiManager.Instance.DeactiveEventSystem();
				var peek = m_viewStack.Peek();
				peek.TransitionBackOut(OnTransitionDone);
			}
		}

		private void OnTransitionDone()
		{
			switch(m_state)
			{
			case TransitionState.TransitioningOut:
				m_state = TransitionState.TransitioningIn;
				m_nextView.TransitionIn(OnTransitionDone);
				break;
			case TransitionState.TransitioningIn:
				m_state = TransitionState.Idle;
				m_viewStack.Push(m_nextView);
				m_nextView = null;
				MainUiManager.Instance.ActiveEventSystem();
				break;
			case TransitionState.TransitioningBackOut:
				// The top view is popped and closed before the one beneath comes back. Tracing
				// stack [B, A]: B.TransitionBackOut, pop and close B, A.TransitionBackIn, then
				// Idle.
				var newView = m_viewStack.Pop();
				newView.Close();
				if(m_viewStack.Count == 0)
				{
					m_state = TransitionState.Idle;
					MainUiManager.Instance.ActiveEventSystem();
				}
				else
				{
					m_state = TransitionState.TransitioningBackIn;
					var peek = m_viewStack.Peek();
					peek.TransitionBackIn(OnTransitionDone);
				}
				break;
			case TransitionState.TransitioningBackIn:
				m_state = TransitionState.Idle;
				MainUiManager.Instance.ActiveEventSystem();
				break;
			}
		}

		public IView CurrentView()
		{
			if(m_viewStack.Count > 0)
			{
				return m_viewStack.Peek();
			}

			return null;
		}

		/// <summary>
		/// Clears the stack but leaves m_state and m_nextView unchanged.
		/// </summary>
		public void CloseAllViews()
		{
			var viewStack = m_viewStack.ToArray();
			for(int i = 0; i < viewStack.Length; i++)
			{
				viewStack[i].Close();
			}
			m_viewStack.Clear();
		}

		/// <summary>
		/// Only views on the stack are destroyed; preloaded views not on it are left alone.
		/// </summary>
		public void Destroy()
		{
			var viewStack = m_viewStack.ToArray();
			for(int i = 0; i < viewStack.Length; i++)
			{
				viewStack[i].Destroy();
			}
			m_viewStack.Clear();
		}
	}
}
