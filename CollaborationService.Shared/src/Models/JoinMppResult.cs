/*
 * Reports the outcome of a join attempt: an error code that defaults to None, a separate max-users
 * flag, the assigned user id and a user name string.
 */
namespace CollaborationService.Shared.Models
{
    public class JoinMppResult
    {
        public enum ErrorCodes
        {
            None = 0,
            MaxUsersExceeded = 1,
            OpenedInExclusiveMode = 2,
            MppPasswordRequired = 3,
            WrongPassword = 4,
            /// <summary>
            /// Other uses int.MaxValue, far above the numbered codes 0 to 4.
            /// </summary>
            Other = int.MaxValue
        }

        public bool MaxUsersExceeded { get; set; } = false;
        public ErrorCodes ErrorCode { get; set; } = ErrorCodes.None;
        public int UserId { get; set; }
        public string UserNameForExclusive { get; set; }
    }
}
