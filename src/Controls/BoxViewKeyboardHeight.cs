namespace EvdeTo.Controls;

/// <summary>
/// Spacer under the message entry that a platform renderer grows to the on-screen keyboard's
/// height; without one it keeps its HeightRequest.
/// </summary>
public class BoxViewKeyboardHeight : BoxView
{
}
