/*
 * Exposes one method that asks a command to raise its can-execute-changed notification.
 */
namespace ApiChecker.ViewModels;

public interface IRelayCommand
{
    void RaiseCanExecuteChanged();
}
