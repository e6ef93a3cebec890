/*
 * Turns a GitException into a user-facing error for a fixed set of error codes and reports it as
 * handled, so the caller can stop when it gets true. Any other code is rethrown to the caller.
 * Messages go through APEnvironment.MessageService with a resource string and a key.
 */
namespace PELTELOR.ElreVia.GitIntegrationWin
{
  using APEnvironment = PELTELOR.ElreVia.Git.APEnvironment;
  using Git.GitIntegration;
  using GitIntegrationWin.Credentials;
  using GitIntegrationWin.Properties;

  static class ExceptionService
  {
    internal static bool HandleExpectedExceptions(GitException ex)
    {
      // EmptyRepository counts as handled without showing anything.
      switch (ex.ErrorCode)
      {
        case GitErrorCode.EmptyRepository:
          return true;
        
        case GitErrorCode.TooManyRedirectsOrAuthRetries:
          APEnvironment.MessageService.Error(CredentialStrings.UI_Credential_TooManyRedirectsOrAuthRetries_Message, CredentialStrings.UI_Credential_TooManyRedirectsOrAuthRetries_Key);
          return true;

        case GitErrorCode.CertificateError:
          APEnvironment.MessageService.Error(CredentialStrings.UI_Certificate_Error_Message, CredentialStrings.UI_Certificate_Error_Key);
          return true;

        case GitErrorCode.ServerRequestFailure:
          // Shows both the numeric and the named HTTP status, for example 404 and NotFound.
          APEnvironment.MessageService.Error(string.Format(Strings.Error_RequestFailed_HTTP_Message, (int)(ex as GitHttpException).HttpStatusCode, (ex as GitHttpException).HttpStatusCode), "ServerRequestFailure");
          return true;

        case GitErrorCode.InvalidUrlGiven:
          APEnvironment.MessageService.Error(string.Format(Strings.Error_InvalidURL_Message, "\n"), "InvalidURLGiven");
          return true;

        case GitErrorCode.SendToServerFailure:
          APEnvironment.MessageService.Error(ex.Message, "SendRequestFailed");
          return true;

        case GitErrorCode.ReceiveFromServerFailure:
          APEnvironment.MessageService.Error(ex.Message, "ReceiveResponseFailed");
          return true;
        // Unlisted codes propagate, so the method never returns false.
        default:
          throw ex;
      }
    }
  }
}
