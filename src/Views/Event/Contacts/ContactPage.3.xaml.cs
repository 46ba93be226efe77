using Microsoft.Maui.Controls;
using EvdeTo.Services.Interface;
using EvdeTo.Services.Model;
using Jolly.Eventleaf.Api.Client;
using ZXing.Net.Maui;
using EvdeTo.Views.Main;
using EvdeTo.Views.Shapes;
using EvdeTo.Views.Shared;
using Newtonsoft.Json;
using EvdeTo.Services.Configuration;
using EvdeTo.Services.Helpers;
using EvdeTo.Services.Strings;
using Jolly.Eventleaf.Api.Models;
using Microsoft.Maui;
using System.ComponentModel.DataAnnotations;
using EvdeTo.View.Shared.Popups;
using EvdeTo.Services.Factory;
using Microsoft.AppCenter.Crashes;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui.Storage;
using Contact = Jolly.Eventleaf.Api.Models.Contact;
using EvdeTo.ViewModel;
using EvdeTo.ViewModel.Event.Contacts;
namespace EvdeTo.Views.Event.Contacts;

public partial class ContactPage : BaseContentPage
{
}
