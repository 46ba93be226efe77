/*
 * Supplies the section titles for speakers, exhibitors, agenda and sponsors. Each method prefers
 * the event's own display name and falls back to the localized default when the event is null or
 * its name is null or empty. All four methods share this shape, and any exception is logged and
 * also yields the default.
 */
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Helpers.Extensions;

public static class EventInfoModelExtension
{
    public static string GetSpeakersDisplayNameOrDefault(this EventInfoModel? eventInfo)
    {
        try
        {
            // A null event short-circuits to a null name, which then takes the default below.
            var displayName = eventInfo?.SpeakersDisplayName;
            // Only null and empty are checked, so a whitespace-only name counts as set and is
            // returned unchanged.
            return string.IsNullOrEmpty(displayName) ? LocalizedResources.Strings.Speakers : displayName;
        }
        catch (Exception ex)
        {
            ex.LogException();
            return LocalizedResources.Strings.Speakers;
        }
    }

    public static string GetExhibitorsDisplayNameOrDefault(this EventInfoModel? eventInfo)
    {
        try
        {
            var displayName = eventInfo?.ExhibitorsDisplayName;
            return string.IsNullOrEmpty(displayName) ? LocalizedResources.Strings.Exhibitors : displayName;
        }
        catch (Exception ex)
        {
            ex.LogException();
            return LocalizedResources.Strings.Exhibitors;
        }
    }

    public static string GetAgendaDisplayNameOrDefault(this EventInfoModel? eventInfo)
    {
        try
        {
            var displayName = eventInfo?.AgendaDisplayName;
            return string.IsNullOrEmpty(displayName) ? LocalizedResources.Strings.Agenda : displayName;
        }
        catch (Exception ex)
        {
            ex.LogException();
            return LocalizedResources.Strings.Agenda;
        }
    }

    public static string GetSponsorDisplayNameOrDefault(this EventInfoModel? eventInfo)
    {
        try
        {
            var displayName = eventInfo?.SponsorsDisplayName;
            return string.IsNullOrEmpty(displayName) ? LocalizedResources.Strings.Sponsors : displayName;
        }
        catch (Exception ex)
        {
            ex.LogException();
            return LocalizedResources.Strings.Sponsors;
        }
    }
}
