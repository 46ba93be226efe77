// Stand-in for the event API's model package (not served here): the result envelope every command returns.
// The app spells several result codes more than one way: each extra spelling is an alias of the same value.
namespace Jolly.Eventleaf.Api.Models;

public class ApiCommandResult<T>
{
    public T Data { get; set; } = default!;
    public ResultCodes ResultCode { get; set; }
    public string? ErrorMessage { get; set; }
}

public enum ResultCodes
{
    Success,
    Ok = Success,
    Succeeded = Success,
    OperationSuccessful = Success,
    ApiCommandSuccessful = Success,
    GeneralError,
    Error = GeneralError,
    General = GeneralError,
    ErrorOccurred = GeneralError,
    UnknownError = GeneralError,
    Failed = GeneralError,
    Failure = GeneralError,
    OperationFailure = GeneralError,
    ApiCommandFailed = GeneralError,
    UnhandledClientException,
    UnHandledException = UnhandledClientException,
    UnknownException = UnhandledClientException,
    ClientException = UnhandledClientException,
    ExceptionCaught = UnhandledClientException,
    ApiCallException = UnhandledClientException,
    ServiceUnavailable,
    ServiceOffline = ServiceUnavailable,
    NetworkConnectionTimeout,
    FailedDisconnected,
    InvalidParameters,
    InvalidData = InvalidParameters,
    DataFetchError,
    NoDataFetched = DataFetchError,
    NoData,
    UnauthorizedAccess,
    NotAuthorized = UnauthorizedAccess,
    UserClientExpired,
    UserEmailUnconfirmed,
    SignInRequired,
    AccessForbidden,
    NotAllowed = AccessForbidden,
    EventNotFound,
    AlreadyInProgress,
    SessionRegistrationRequiredForSelfCheckIn,
    InvalidCheckInOutCode,
}
