/*
 * A dialog button, made only through the three factories. Only positive actions can carry an icon.
 * The tag lets the caller tell which button was chosen.
 */
namespace Priralin.Core.Services;

/// <summary>
/// One dialog button; the tag comes back in <see cref="DialogResult.Tag"/> when it is chosen.
/// </summary>
public class DialogAction
{
    /// <summary>
    /// Private, so every action gets its type and icon from a factory.
    /// </summary>
    private DialogAction(string text, int tag, DialogActionType actionType, Icon icon)
    {
        Text = text;
        Tag = tag;
        ActionType = actionType;
        Icon = icon;
    }

    public string Text { get; }
    public int Tag { get; }
    public DialogActionType ActionType { get; }
    public Icon Icon { get; }

    public static DialogAction CreatePositive(string text, int tag, Icon icon = Icon.None)
        => new(text, tag, DialogActionType.Positive, icon);

    /// <summary>
    /// A negative action gets the Cancel type and no icon.
    /// </summary>
    public static DialogAction CreateNegative(string text, int tag)
        => new(text, tag, DialogActionType.Cancel, Icon.None);

    public static DialogAction CreateNeutral(string text, int tag)
        => new(text, tag, DialogActionType.Neutral, Icon.None);
}
