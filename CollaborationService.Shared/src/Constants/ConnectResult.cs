namespace CollaborationService.Shared.Constants
{
    /// <summary>
    /// Outcome of joining a collaboration session.
    /// </summary>
    public enum ConnectResult
    {
        Success,
        MaxUsersExceeded,
        FileOpenError,
        NetworkError,
        UnknownError
    }
}
