using EvdeTo.Helpers.Extensions;
using EvdeTo.Interfaces;

namespace EvdeTo.Helpers
{
	/// <summary>
	/// Singleton that mirrors each setting in a field and writes it to Preferences on every set, so
	/// values survive restarts.
	/// </summary>
	public class SettingsHelper
	{
		#region Variables and Structs

		private const string EmailKey = "EmailKey";
		private const string PasswordKey = "PasswordKey";
		private const string UserIdKey = "UserIdKey";
		private const string PlatformNativePushNotificationTokenKey = "PlatformNativePushNotificationTokenKey";
		private const string LastEventIdKey = "LastEventIdKey";
		private const string LanguageIdKey = "LanguageIdKey";

		private const string BarcodeScannerDeviceIdKey = "BarcodeScannerDeviceIdKey";
		/// <summary>
		/// The stored key name differs from the constant name; changing it would lose values
		/// already saved.
		/// </summary>
		private const string BarcodeScannerDeviceNameKey = "BarcodeScannerCameraKey";
		private const string BarcodeScannerIsVideoCaptureDeviceKey = "BarcodeScannerIsVideoCaptureDeviceKey";

		/// <summary>
		/// Public prefix for tags built from the user id.
		/// </summary>
		public const string UserIdTagPrefix = "u-";

		public const string DefaultLanguageId = "en-US";

		private readonly static Lazy<SettingsHelper> LazyInstance = new(() => new SettingsHelper());

		public static readonly List<LanguageModel> LanguageList =
		[
			new LanguageModel { LanguageId = DefaultLanguageId, LanguageName = "English" },
			new LanguageModel { LanguageId = "ar-EG", LanguageName = "العربية" },
			new LanguageModel { LanguageId = "cs-CZ", LanguageName = "Čeština - Česká republika" },
			new LanguageModel { LanguageId = "zh-Hans", LanguageName = "中文 (简体)" },
			new LanguageModel { LanguageId = "zh-Hant", LanguageName = "中文 (繁體)" },
			new LanguageModel { LanguageId = "da-DK", LanguageName = "Dansk - Danmark" },
			new LanguageModel { LanguageId = "nl-NL", LanguageName = "Nederlands - Nederland" },
			new LanguageModel { LanguageId = "fr-FR", LanguageName = "Français" },
			new LanguageModel { LanguageId = "de-DE", LanguageName = "Deutsch" },
			new LanguageModel { LanguageId = "el-GR", LanguageName = "ελληνικά - Ελλάδα" },
			new LanguageModel { LanguageId = "hi-IN", LanguageName = "हिन्दी" },
			new LanguageModel { LanguageId = "he-IL", LanguageName = "עברית - ישראל" },
			new LanguageModel { LanguageId = "it-IT", LanguageName = "Italiano - Italia" },
			new LanguageModel { LanguageId = "ja-JP", LanguageName = "日本語" },
			new LanguageModel { LanguageId = "ko-KR", LanguageName = "한국어 - 대한민국" },
			new LanguageModel { LanguageId = "pt-PT", LanguageName = "Português" },
			new LanguageModel { LanguageId = "ru-RU", LanguageName = "Русский" },
			new LanguageModel { LanguageId = "sr-Latn", LanguageName = "Srpski (Latinica) - Srbija" },
			new LanguageModel { LanguageId = "es-ES", LanguageName = "Español" },
			new LanguageModel { LanguageId = "th-TH", LanguageName = "ไทย - ไทย" },
			new LanguageModel { LanguageId = "tr-TR", LanguageName = "Türkçe - Türkiye" }
		];

		/// <summary>
		/// Supported ids, compared exactly and case-sensitively against culture names.
		/// </summary>
		private static readonly List<string> LanguageIdList = LanguageList.Select(x => x.LanguageId).ToList();

		private string? _email;
		private int _userId;
		private string? _platformNativePushNotificationToken;
		private string? _password;
		private int _lastEventId;
		private string? _languageId;
		private string? _barcodeScannerDeviceId;
		private string? _barcodeScannerDeviceDisplayName;
		private bool _barcodeScannerIsVideoCaptureDevice;

		public class LanguageModel
		{
			public string? LanguageId { get; set; }
			public string? LanguageName { get; set; }
		}
		#endregion

		/// <summary>
		/// Loading through the property setters writes every value straight back to Preferences and
		/// applies the language at startup.
		/// </summary>
		private SettingsHelper()
		{
			ReadFromDatabase();
		}

		public static SettingsHelper Instance
		{
			get { return LazyInstance.Value; }
		}

		/// <summary>
		/// A way to track which user is signed in
		/// </summary>
		public string? Email
		{
			get => _email;
			set
			{
				_email = value;

				Microsoft.Maui.Storage.Preferences.Set(EmailKey, _email);
			}
		}

		/// <summary>
		/// A way to track which user is signed in
		/// </summary>
		public int UserId
		{
			get => _userId;
			set
			{
				_userId = value;

				Microsoft.Maui.Storage.Preferences.Set(UserIdKey, _userId);
			}
		}

		/// <summary>
		/// A way to store the user setting that hides the My Events menu item from the menu page
		/// (not saved in the database) 
		/// </summary>
		public bool HideMyEventsMenuItem { get; set; }

		/// <summary>
		/// Token etc of this platform for push notifications
		/// </summary>
		public string? PlatformNativePushNotificationToken
		{
			get => _platformNativePushNotificationToken;
			set
			{
				_platformNativePushNotificationToken = value;

				Microsoft.Maui.Storage.Preferences.Set(PlatformNativePushNotificationTokenKey, _platformNativePushNotificationToken);
			}
		}

		/// <summary>
		/// A way to track which user is signed in
		/// </summary>
		public string? Password
		{
			get => _password;
			set
			{
				_password = value;

				// The password is always stored encrypted; the null-forgiving operator means a
				// null value is passed on to EncryptString as is.
				Microsoft.Maui.Storage.Preferences.Set(PasswordKey, Crypto.EncryptString(_password!));
			}
		}

		/// <summary>
		/// The last event loaded
		/// </summary>
		public int LastEventId
		{
			get => _lastEventId;
			set
			{
				_lastEventId = value;

				Microsoft.Maui.Storage.Preferences.Set(LastEventIdKey, _lastEventId);
			}
		}

		/// <summary>
		/// The language of the app
		/// </summary>
		public string? LanguageId
		{
			get => _languageId;
			set
			{
				try 
				{
					System.Globalization.CultureInfo? newLocale;

					// Null or empty means follow the device language if it is listed, otherwise
					// fall back to en-US.
					if (string.IsNullOrEmpty(value))
					{
						//If the value is not set, we want to determine our current device language and use it instead
						var deviceCultureInfo = Microsoft.Maui.Controls.DependencyService.Get<ILocalize>().GetCurrentCultureInfo();

						//Is it a supported language, use it if it is
						newLocale = LanguageIdList.Any(x => x == deviceCultureInfo?.Name) ?
							deviceCultureInfo :
							new System.Globalization.CultureInfo(DefaultLanguageId);
					}
					else
					{
						//Check that the passed in value is a valid locale
						if (LanguageIdList.All(x => x != value))
						{
							newLocale = new System.Globalization.CultureInfo(DefaultLanguageId);
						}
						else
						{
							//This is a supported language
							newLocale = new System.Globalization.CultureInfo(value);
						}
					}

					//Set the apps current language
					LocalizedResources.Strings.Culture = newLocale;
					// Resources culture is set before the platform locale; the stored id is saved
					// only after both succeed, so a failure keeps the old id.
					Microsoft.Maui.Controls.DependencyService.Get<ILocalize>().SetLocale(newLocale);

					//Save the language Id
					_languageId = newLocale.Name;
					Microsoft.Maui.Storage.Preferences.Set(LanguageIdKey, _languageId);
				}
				catch (Exception ex)
				{
					//Log it
					ex.LogException();
				}
			}
		}

		/// <summary>
		/// Last time an account activation email was sent (not saved in the database)
		/// </summary>
		public DateTime? LastAccountActivationEmailSendDateTime
		{
			get; set;
		}

		/// <summary>
		/// Last time a password reset email was sent (not saved in the database)
		/// </summary>
		public DateTime? LastPasswordResetEmailSendDateTime
		{
			get; set;
		}

		/// <summary>
		/// Scanner device info object
		/// </summary>
		public BarcodeScannerDeviceInfo? BarcodeScannerDeviceInfo
		{
			// Always returns a new object, never null, even when nothing is stored.
			get => new BarcodeScannerDeviceInfo
			{
				DeviceId = BarcodeScannerDeviceId,
				DeviceDisplayName = BarcodeScannerDeviceDisplayName,
				IsVideoCaptureDevice = BarcodeScannerIsVideoCaptureDevice
			};
			set
			{
				BarcodeScannerDeviceId = value?.DeviceId;
				BarcodeScannerDeviceDisplayName = value?.DeviceDisplayName;
				// Assigning null clears id and name and resets the video-capture flag to true,
				// matching the stored default.
				BarcodeScannerIsVideoCaptureDevice = value?.IsVideoCaptureDevice ?? true;
			}
		}

		/// <summary>
		/// The ID of the barcode scanner device to use for scanning attendee badges
		/// </summary>
		private string? BarcodeScannerDeviceId
		{
			get => _barcodeScannerDeviceId;
			set
			{
				_barcodeScannerDeviceId = value;

				Microsoft.Maui.Storage.Preferences.Set(BarcodeScannerDeviceIdKey, _barcodeScannerDeviceId);
			}
		}

		/// <summary>
		/// The name of the barcode scanner device to use for scanning attendee badges
		/// Use this as a fallback to the ID if that no longer works
		/// (also, display this in the UI for Account->Event Settings)
		/// </summary>
		private string? BarcodeScannerDeviceDisplayName
		{
			get => _barcodeScannerDeviceDisplayName;
			set
			{
				_barcodeScannerDeviceDisplayName = value;

				Microsoft.Maui.Storage.Preferences.Set(BarcodeScannerDeviceNameKey, _barcodeScannerDeviceDisplayName);
			}
		}

		/// <summary>
		/// Whether the barcode scanner device to use for scanning attendee badges is a video capture device
		/// </summary>
		private bool BarcodeScannerIsVideoCaptureDevice
		{
			get => _barcodeScannerIsVideoCaptureDevice;
			set
			{
				_barcodeScannerIsVideoCaptureDevice = value;

				Microsoft.Maui.Storage.Preferences.Set(BarcodeScannerIsVideoCaptureDeviceKey, _barcodeScannerIsVideoCaptureDevice);
			}
		}
		#region Public Functions

		/// <summary>
		/// Clearing Email and Password is what makes IsUserSignedIn false; UserId and LastEventId
		/// are kept.
		/// </summary>
		public bool SignOut()
		{
			try
			{
				//Clear what we have stored
				Email = string.Empty;
				Password = string.Empty;

				//Unregister this device from push notifications
				_ = Task.Run(async () => { return await UnregisterFromPushNotifications(); });

				//Reset what events we have cached
				EventListHelper.Instance.MyEventList = null;
				SelectedEventHelper.Instance.UnloadEvent();

				return true;
			}
			catch (Exception ex)
			{
				//Log it
				ex.LogException();
				return false;
			}
		}

		private async Task<bool> UnregisterFromPushNotifications()
		{
			try
			{
				// Reads the token through Instance, which is this same object.
				bool unregistered = await DependencyService.Get<IPushNotifications>().UnregisterFromPushNotificationsAsync(Instance.PlatformNativePushNotificationToken);
				if (unregistered)
				{
					PlatformNativePushNotificationToken = null;
				}

				return unregistered;
			}
			catch (Exception ex)
			{
				//Log it
				ex.LogException();
				return false;
			}
		}

		public bool IsUserSignedIn()
		{
			try
			{
				// Signed in only when both email and password are non-empty.
				return !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Password);
			}
			catch (Exception ex)
			{
				//Log it
				ex.LogException();
				return false;
			}
		}

		#endregion

		#region Private Functions

		private void ReadFromDatabase()
		{
			try
			{
				Email = Microsoft.Maui.Storage.Preferences.Get(EmailKey, string.Empty);

				// An empty stored value is passed to DecryptString when no password was ever
				// saved.
				Password = Crypto.DecryptString(Microsoft.Maui.Storage.Preferences.Get(PasswordKey, string.Empty));

				LastEventId = Microsoft.Maui.Storage.Preferences.Get(LastEventIdKey, 0);

				UserId = Microsoft.Maui.Storage.Preferences.Get(UserIdKey, 0);

				LanguageId = Microsoft.Maui.Storage.Preferences.Get(LanguageIdKey, string.Empty);

				// A missing token comes back as an empty string, not null.
				PlatformNativePushNotificationToken = Microsoft.Maui.Storage.Preferences.Get(PlatformNativePushNotificationTokenKey, string.Empty);

				BarcodeScannerDeviceId = Microsoft.Maui.Storage.Preferences.Get(BarcodeScannerDeviceIdKey, null);
				BarcodeScannerDeviceDisplayName = Microsoft.Maui.Storage.Preferences.Get(BarcodeScannerDeviceNameKey, null);
				BarcodeScannerIsVideoCaptureDevice = Microsoft.Maui.Storage.Preferences.Get(BarcodeScannerIsVideoCaptureDeviceKey, true);
			}
			catch (Exception ex)
			{
				//Log it
				ex.LogException();
			}
		}

		/// <summary>
		/// Do this import to avoid a default barcode placeholder take over and show the default placeholder and not what is available
		/// </summary>
		public async Task InitializeBarcodeScanners()
		{
			try
			{
				//If already set, return
				if (!string.IsNullOrEmpty(this.BarcodeScannerDeviceInfo?.DeviceDisplayName))
				{
					return;
				}

				//Initialize the scanner device
				BarcodeScannerDeviceInfo? scannerDeviceInfo = await AppService.GetService<INativeBarcodeScannerManagerService>().GetInstance().GetDefaultBarcodeScanner();
				if (scannerDeviceInfo == null)
				{
					return;
				}

				//Save it if not already set
				if (string.IsNullOrEmpty(this.BarcodeScannerDeviceInfo?.DeviceDisplayName))
				{
					this.BarcodeScannerDeviceInfo = new BarcodeScannerDeviceInfo
					{
						DeviceId = scannerDeviceInfo.DeviceId,
						DeviceDisplayName = scannerDeviceInfo.DeviceDisplayName,
						IsVideoCaptureDevice = scannerDeviceInfo.IsVideoCaptureDevice
					};
				}
			}
			catch (Exception ex)
			{
				//Log it
				ex.LogException();
			}
		}
		#endregion
	}
}
