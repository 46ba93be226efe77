/*
 * Data holder pairing a link's original URI with a native-app form, its protocol and its app type.
 */
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Helpers;

public class NativeAppUriDescriptor
{
    public enum NativeAppType
    {
        Unknown,
        Zoom
    }
    
    public NativeAppType AppType { get; set; }
    public string AppProtocol { get; set; }
    public string OriginalUri { get; set; }
    public string NativeAppUri { get; set; }
}
