/*
 * Lets the main screen's host show a list of defibrillators.
 */
using Priralin.Core.Dto;

namespace Priralin.Droid.Activities.Main;

public interface IMainFragmentHost
{
    void ShowDefibrillatorList(Defibrillator[] items);
}
