/*
 * Fluent, mutable description of a dialog: title, message, an ordered list of actions, and whether
 * it should be shown as an action sheet. Each setter returns the same instance so calls can be
 * chained.
 */
using System.Collections.Generic;
using System.Linq;

namespace Priralin.Core.Services;

public class DialogBuilder
{
  private readonly List<DialogAction> _dialogActions = new();

  public DialogBuilder()
  {
  }

  /// <summary>
  /// Actions keep the order given, and later AddAction calls append after them.
  /// </summary>
  public DialogBuilder(string title, string message, params DialogAction[] actions)
  {
    Title = title;
    Message = message;
    _dialogActions.AddRange(actions);
  }

  public string? Title { get; private set; }
  public string? Message { get; private set; }
  public bool IsActionSheet { get; private set; }
  /// <summary>
  /// A new array is built on every read, so changing it does not alter the builder's list.
  /// </summary>
  public DialogAction[] Actions => _dialogActions.ToArray();

  public DialogBuilder SetTitle(string? title)
  {
    Title = title;
    return this;
  }

  public DialogBuilder SetMessage(string message)
  {
    Message = message;
    return this;
  }

  public DialogBuilder AddAction(DialogAction dialogAction)
  {
    _dialogActions.Add(dialogAction);
    return this;
  }

  public DialogBuilder SetIsActionSheet(bool isActionSheet)
  {
    IsActionSheet = isActionSheet;
    return this;
  }
}
