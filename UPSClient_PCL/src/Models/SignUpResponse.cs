namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Reply of Account/SignUp.
    /// </summary>
    public class SignUpResponse
    {
    }
}
