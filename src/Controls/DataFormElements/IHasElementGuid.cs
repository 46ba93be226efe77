namespace EvdeTo.Controls.DataFormElements;

/// <summary>
/// A form field view that can be found by the id of its form element (e.g. to scroll to it).
/// </summary>
public interface IHasElementGuid
{
    Guid? ElementId { get; }
}
