/*
 * Shows or hides the soft keyboard for a view, and does nothing when either the context or the
 * view is null.
 */
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;

namespace Priralin.Droid.Util;

public static class SoftKeyBoardUtils
{
    public static void ShowSoftKeyboard(Context? context, View? view)
    {
        if (context == null || view == null)
            return;

        // The keyboard is only requested for a view that accepted focus; if focus is refused,
        // nothing happens.
        if (!view.RequestFocus())
            return;

        if (context.GetSystemService(Context.InputMethodService) is InputMethodManager inputMethodManager)
            inputMethodManager.ShowSoftInput(view, ShowFlags.Forced);
    }

    public static void HideSoftKeyboard(Context? context, View? view)
    {
        if (context == null || view == null)
            return;

        // Hiding goes through the view's window token, so it acts on the window the view is
        // attached to.
        if (context.GetSystemService(Context.InputMethodService) is InputMethodManager inputMethodManager)
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
    }
}
