using System.Collections.Immutable;
using System.Text.Json;
using CommunityToolkit.Mvvm.Messaging;
using EvdeTo.Extensions;
using EvdeTo.Handlers;
using EvdeTo.Models;
using EvdeTo.Shared.Extensions;
using EvdeTo.Tools;
using EvdeTo.Views.Bases;
using EvdeTo.Views.Cells;
using EvdeTo.Views.Event.Exhibitors.ExhibitorPresent;
using EvdeTo.Views.Shared;
using Dalladex.Eventleaf.Api.Models.DTOs.SessionPackages;
using Dalladex.Eventleaf.Api.Models.Entities;
using Dalladex.Eventleaf.Api.Models.Requests.Event.SessionPackages;
using Dalladex.Eventleaf.Api.Models.Responses.Event.SessionPackages;
using Dalladex.Eventleaf.Api.Models.TypeCodes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using Menu = Dalladex.Eventleaf.Api.Models.Entities.Menu;

namespace EvdeTo.Views.Event.Sessions
{
	public partial class SessionPage : BaseContentPage
	{
		/// <summary>
		/// Nested private and sealed, so only SessionPage can create or use it and no subclass can
		/// alter it. It declares no fields or properties, so every instance carries no state.
		/// </summary>
		private sealed class PresentItem
		{
			/// <summary>
			/// Explicit empty parameterless constructor; creating an instance has no side effects.
			/// </summary>
			public PresentItem()
			{
			}

		}
	}
}
