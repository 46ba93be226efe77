// Stand-in for Microsoft.Azure.NotificationHubs: there is no hub service here, so each hub's
// registrations are kept in memory for the life of the process, shared by every client of that hub.
using System.Collections.Concurrent;

namespace Microsoft.Azure.NotificationHubs
{
    public class NotificationHubClient
    {
        static readonly ConcurrentDictionary<string, List<FcmV1TemplateRegistrationDescription>> Hubs = new();

        readonly List<FcmV1TemplateRegistrationDescription> registrations;

        NotificationHubClient(List<FcmV1TemplateRegistrationDescription> registrations) => this.registrations = registrations;

        public static NotificationHubClient CreateClientFromConnectionString(string connectionString, string notificationHubPath) =>
            new(Hubs.GetOrAdd($"{connectionString}|{notificationHubPath}", _ => []));

        public Task DeleteRegistrationsByChannelAsync(string pnsHandle)
        {
            lock (registrations)
                registrations.RemoveAll(registration => registration.FcmV1RegistrationId == pnsHandle);
            return Task.CompletedTask;
        }

        public Task<FcmV1TemplateRegistrationDescription> CreateFcmV1TemplateRegistrationAsync(string fcmV1RegistrationId,
            string jsonPayload, IEnumerable<string> tags)
        {
            var registration = new FcmV1TemplateRegistrationDescription(fcmV1RegistrationId, jsonPayload, [.. tags]);
            lock (registrations)
                registrations.Add(registration);
            return Task.FromResult(registration);
        }
    }

    public record FcmV1TemplateRegistrationDescription(string FcmV1RegistrationId, string BodyTemplate, IReadOnlyList<string> Tags);
}

// Imported by the app without using a type from it; a namespace exists only with a type in it.
namespace Microsoft.Azure.NotificationHubs.Messaging { internal static class NamespaceMarker { } }
