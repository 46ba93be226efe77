/*
 * Turns text scans from a Windows barcode scanner device into BarcodeResult objects for a
 * caller-supplied callback. The constructor gives the view model the device id and subscribes to
 * its scan event; appearing calls OnLoadAsync, disappearing clears IsScanning, and back navigation
 * pops the page before the optional back callback runs.
 */
using BarcodeScanning;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Shared;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Views.Event.Shared;

public partial class WindowsBarcodeScannerCameraPage : BaseContentPage
{
	private readonly Action _backCallback;
	private readonly Action<BarcodeResult> _barcodesDetectedCallback;
	private readonly WindowsBarcodeScannerCameraViewModel _viewModel;

	public WindowsBarcodeScannerCameraPage(string deviceId,
		Action<BarcodeResult> barcodesDetectedCallback, Action backCallback = null) : base(false)
	{
		this._barcodesDetectedCallback = barcodesDetectedCallback;
		this._backCallback = backCallback;
		NavigationPage.SetHasNavigationBar(this, false);

		this._viewModel = new WindowsBarcodeScannerCameraViewModel()
		{
			BarcodeScannerDeviceId = deviceId,
		};
		this._viewModel.BarcodeScannedEvent += this.OnBarcodeScanned;
		this.BindingContext = this._viewModel;
		this.InitializeComponent();
	}

	private void OnBarcodeScanned(object sender, string barcodeData)
	{
		try
		{
			// Only the scanned text is known, so the format is fixed to QRCode and the bytes and
			// bounding boxes are left empty; any exception from the callback is logged, not
			// rethrown.
			BarcodeResult barcodeResult = new BarcodeResult()
			{
				RawValue = barcodeData,
				DisplayValue = barcodeData,
				BarcodeFormat = BarcodeFormats.QRCode,
				BarcodeType = BarcodeTypes.Unknown,
				RawBytes = Array.Empty<byte>(),
				PreviewBoundingBox = new RectF(),
				ImageBoundingBox = new RectF(),
			};
			this._barcodesDetectedCallback(barcodeResult);
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}

	protected override bool OnBackButtonPressed()
	{
		try
		{
			// Returning true at once handles the back press here; the pop and then the callback
			// run later on the dispatcher.
			this.Dispatcher.DispatchAsync(async () =>
			{
				await NavigationService.PopNavigationStack();
				this._backCallback?.Invoke();
			});
			return true;
		}
		catch (Exception ex)
		{
			ex.LogException();
			return false;
		}
	}

	protected override void OnAppearing()
	{
		try
		{
			base.OnAppearing();
			this._viewModel.OnLoadAsync();
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}

	protected override void OnDisappearing()
	{
		try
		{
			base.OnDisappearing();
			this._viewModel.IsScanning = false;
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}
}
