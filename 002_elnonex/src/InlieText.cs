using UnityEngine.UI;

/// <summary>
/// The Text that chat lines, dialogs and streak labels use; callers only use the Text members, so it
/// adds nothing of its own. InlieTextInputField builds on it.
/// </summary>
public class InlieText : Text
{
}
