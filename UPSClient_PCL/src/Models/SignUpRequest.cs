namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of Account/SignUp.
    /// </summary>
    public class SignUpRequest
    {
    }
}
