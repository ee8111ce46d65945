/*
 * Holds the state of one check in the list: its fixed kind, display name and organization-id
 * requirement, plus the mutable request text, response text and status that the main view model
 * fills in after each run. Each setter raises PropertyChanged only when the value actually
 * changes, and Reset returns the item to status None with empty texts.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ApiChecker.Models;

namespace ApiChecker.ViewModels;

public sealed class CheckItemViewModel : INotifyPropertyChanged
{
    private CheckStatus _status;
    private string _requestText = string.Empty;
    private string _responseText = string.Empty;

    public CheckItemViewModel(CheckKind kind, string name, bool requiresOrganizationId = false)
    {
        Kind = kind;
        Name = name;
        RequiresOrganizationId = requiresOrganizationId;
    }

    public CheckKind Kind { get; }
    public string Name { get; }
    public bool RequiresOrganizationId { get; }

    public string RequestText
    {
        get => _requestText;
        set => SetField(ref _requestText, value);
    }

    public string ResponseText
    {
        get => _responseText;
        set => SetField(ref _responseText, value);
    }

    public CheckStatus Status
    {
        get => _status;
        set => SetField(ref _status, value);
    }

    public override string ToString() => Name;

    public void Reset()
    {
        Status = CheckStatus.None;
        RequestText = string.Empty;
        ResponseText = string.Empty;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // The default comparer compares strings by value, so assigning an identical text raises no
        // event. The property name comes from CallerMemberName, which fills in the calling
        // setter's name.
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
