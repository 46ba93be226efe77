/*
 * Holds one settings list entry: its kind, which is one of two enum values, plus title and
 * description strings that default to empty rather than null.
 */
namespace EvdeTo.ViewModel.Settings
{
    public class SettingsListItemViewModel
    {
        public enum SettingsListItemType
        {
            Language,
            QrCodeScanner
        }

        public SettingsListItemType Type { get; set; }

        public string Title { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;
    }
}
