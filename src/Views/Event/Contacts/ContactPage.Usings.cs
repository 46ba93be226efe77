using Microsoft.Maui.Controls;
using ZXing.Net.Maui;
using EvdeTo.Views.Shared;
using Newtonsoft.Json;
using Jolly.Eventleaf.Api.Models;
using Microsoft.Maui;
using System.ComponentModel.DataAnnotations;
using Microsoft.AppCenter.Crashes;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui.Storage;
using EvdeTo.ViewModel;
using EvdeTo.ViewModel.Event.Contacts;
namespace EvdeTo.Views.Event.Contacts;

public partial class ContactPage : BaseContentPage
{
}
