/*
 * Fetches a named application resource, cast to the requested type.
 */
using EvdeTo.Helpers.Extensions;
using Microsoft.Maui.Controls;

namespace EvdeTo.Helpers
{
    public static class ResourceHelper
    {
        public static T Get<T>(string resourceName)
        {
            // A missing key yields null, which throws on the cast when T is a non-nullable value
            // type.
            return (T)GetResourceHelper(resourceName);
        }

        private static object GetResourceHelper(string resourceName)
        {
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(resourceName, out var value))
                return value;

            return null;
        }
    }
}
