namespace ELNONEX.UI.Views
{
	/// <summary>
	/// A screen that the ViewController preloads once and then moves in and out of its stack.
	/// Each transition reports back through its callback exactly once.
	/// </summary>
	public interface IView
	{
		void Preload(IViewDelegates.OnPreloaded callback = null);
		void Close();
		void Destroy();
		void TransitionIn(IViewDelegates.TransitionDone callback);
		void TransitionOut(IViewDelegates.TransitionDone callback);
		void TransitionBackIn(IViewDelegates.TransitionDone callback);
		void TransitionBackOut(IViewDelegates.TransitionDone callback);
	}
}
