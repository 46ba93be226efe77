using EvdeTo.Controls.CheckBox;
using Microsoft.Maui.Handlers;

namespace EvdeTo.Handlers;

/// <summary>
/// Handler of CustomCheckBox. Stand-in here: it maps the control with the common view mapper and
/// draws nothing (a device renderer would draw the check box).
/// </summary>
public class CheckBoxViewHandler() : ViewHandler<CustomCheckBox, object>(ViewMapper)
{
    protected override object CreatePlatformView() => new();
}
