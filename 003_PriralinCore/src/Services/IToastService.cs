/*
 * Toast contract; error toasts fall back to plain toasts unless an implementation overrides them.
 */
namespace Priralin.Core.Services;

public interface IToastService
{
  enum Duration
  {
    Short,
    Long,
  }

  void ShowToast(string message, Duration duration);
  void ShowErrorToast(string message, Duration duration) => ShowToast(message, duration);
}
