/*
 * Implements ICommand over delegates in three forms: synchronous, asynchronous, and asynchronous
 * with a typed parameter. Without a predicate CanExecute returns true, and Execute does not
 * consult CanExecute itself. RaiseCanExecuteChanged, reached through IRelayCommand, lets the view
 * model tell bound controls to re-query CanExecute after state such as IsBusy changes.
 */
using System.Windows.Input;

namespace ApiChecker.ViewModels;

public sealed class RelayCommand : ICommand, IRelayCommand
{
    private readonly Action _execute;
    private readonly Func<bool>? _canExecute;

    public RelayCommand(Action execute, Func<bool>? canExecute = null)
    {
        _execute = execute;
        _canExecute = canExecute;
    }

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter) => _canExecute?.Invoke() ?? true;

    public void Execute(object? parameter) => _execute();

    public void RaiseCanExecuteChanged()
    {
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}

public sealed class AsyncRelayCommand : ICommand, IRelayCommand
{
    private readonly Func<Task> _executeAsync;
    private readonly Func<bool>? _canExecute;

    public AsyncRelayCommand(Func<Task> executeAsync, Func<bool>? canExecute = null)
    {
        _executeAsync = executeAsync;
        _canExecute = canExecute;
    }

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter) => _canExecute?.Invoke() ?? true;

    /// <summary>
    /// Execute is async void, so the caller gets control back at the first await. An exception from
    /// the delegate is raised on the caller's synchronization context rather than returned.
    /// </summary>
    public async void Execute(object? parameter) => await _executeAsync();

    public void RaiseCanExecuteChanged()
    {
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}

public sealed class AsyncRelayCommand<T> : ICommand, IRelayCommand
{
    private readonly Func<T?, Task> _executeAsync;
    private readonly Func<T, bool>? _canExecute;

    public AsyncRelayCommand(Func<T?, Task> executeAsync, Func<T, bool>? canExecute = null)
    {
        _executeAsync = executeAsync;
        _canExecute = canExecute;
    }

    public event EventHandler? CanExecuteChanged;

    /// <summary>
    /// The command parameter is cast to T, with the null-forgiving operator, before the predicate
    /// sees it. A null parameter reaches the delegate as a null T.
    /// </summary>
    public bool CanExecute(object? parameter) => _canExecute?.Invoke((T)parameter!) ?? true;

    public async void Execute(object? parameter) => await _executeAsync((T)parameter!);

    public void RaiseCanExecuteChanged()
    {
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
