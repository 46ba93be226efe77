/*
 * Shows the settings screen and lets the user change the app language or the barcode scanner. The
 * constructor creates the view model, subscribes to its error event, starts loading and binds the
 * page to it. A tapped list row queues its work on the app dispatcher, where an action sheet
 * offers the choices. The chosen value is saved through the view model, and GetData then refreshes
 * the rows.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Interfaces;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Settings;
using EvdeTo.Views.Shared;
using System;

namespace EvdeTo.Views.Settings;
public partial class SettingsPage : BaseContentPage
{
    private readonly SettingsViewModel _viewModel;

    public SettingsPage() : base(false)
    {
        InitializeComponent();
        _viewModel = new SettingsViewModel();
        _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
        // OnLoadAsync is not awaited, so GetData and the binding run while loading may still be in
        // progress.
        _ = _viewModel.OnLoadAsync();
        _viewModel.GetData();
        BindingContext = _viewModel;
    }

    private void OnItemTapped(object sender, ItemTappedEventArgs e)
    {
        try
        {
            // The dialog work runs inside this queued delegate, and the returned task is
            // discarded. The finally block below therefore clears the row selection once the work
            // is queued, without waiting for the dialogs to close.
            _ = App.AppDispatcher.DispatchAsync(async () =>
            {
                if (e.Item is not SettingsListItemViewModel itemTapped)
                {
                    return;
                }

                if (itemTapped.Type == SettingsListItemViewModel.SettingsListItemType.Language)
                {
                    string selection = await DisplayActionSheet(Strings.SelectLanguage, Strings.Cancel, null, _viewModel.LanguageNameList);
                    if (selection == Strings.Cancel)
                    {
                        return;
                    }

                    // The chosen display name goes to SaveLanguage, and GetData then rebuilds the
                    // rows so the new language appears.
                    _viewModel.SaveLanguage(selection);
                    _viewModel.GetData();
                }
                else if (itemTapped.Type == SettingsListItemViewModel.SettingsListItemType.QrCodeScanner)
                {
                    // With a null or empty scanner list, an alert is shown and no action sheet is
                    // built.
                    if (_viewModel.BarcodeScannerList == null || !_viewModel.BarcodeScannerList.Any())
                    {
                        await DisplayAlert(Strings.BarcodeScannerNotAvailableTitle, Strings.BarcodeScannerNotAvailableMessage, Strings.Ok.ToUpper());
                        return;
                    }

                    // The sheet lists localized camera names, so the choice is mapped back to the
                    // internal name below to find the matching device.
                    string[] barcodeScannerNameList = _viewModel.BarcodeScannerList.Select(b => CameraHelper.ConvertInternalCameraNameToLocalizedName(b.DeviceDisplayName)).ToArray();
                    string selection = await DisplayActionSheet(Strings.SelectBarcodeScanner, Strings.Cancel, null, barcodeScannerNameList);
                    if (string.IsNullOrEmpty(selection) || selection == Strings.Cancel)
                    {
                        return;
                    }

                    string selectedBarcodeScannerInternalDeviceName = CameraHelper.ConvertLocalizedCameraNameToInternalName(selection);
                    BarcodeScannerDeviceInfo selectedBarcodeScanner = _viewModel.BarcodeScannerList.FirstOrDefault(b => b.DeviceDisplayName == selectedBarcodeScannerInternalDeviceName);
                    // The scanner is connected before it is saved, so one that fails to connect is
                    // not stored.
                    bool connectionResult = await AppService.GetService<INativeBarcodeScannerManagerService>().GetInstance().ConnectBarcodeScanner(selectedBarcodeScanner);
                    if (!connectionResult)
                    {
                        await DisplayAlert(Strings.BarcodeScannerNotAvailableTitle, Strings.BarcodeScannerNotAvailableMessage, Strings.Ok);
                        return;
                    }

                    await _viewModel.SaveBarcodeScanner(selectedBarcodeScanner);
                    _viewModel.GetData();
                }
            });
        }
        catch (Exception ex)
        {
            // This catch only sees exceptions thrown while queuing the dispatch.
            ex.LogException();
        }
        finally
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
