/*
 * Role of a dialog button; negative actions use Cancel.
 */
namespace Priralin.Core.Services;

public enum DialogActionType
{
    Positive,
    Neutral,
    Cancel,
}
