/*
 * Sets up the page by loading its layout, creating a view model wired to OnShowErrorMessage,
 * asking it for data and binding it; any exception is only logged.
 */
using System;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.EventInfo;
using EvdeTo.Views.Shared;
using Mopups.Hosting;

namespace EvdeTo.Views.Event.EventInfo;

public partial class EventInfoPage : BaseContentPage
{
    public EventInfoPage()
        : base(true)
    {
        try
        {
            InitializeComponent();
            var vm = new EventInfoViewModel();
            // Subscribed before GetData so errors raised while loading reach the page.
            vm.ShowErrorMessageEvent += OnShowErrorMessage;
            vm.GetData();

            BindingContext = vm;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
