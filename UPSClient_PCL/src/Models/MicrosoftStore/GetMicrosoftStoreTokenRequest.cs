/*
 * Sealed request data holder that carries an email and a token.
 */
using System;

namespace UPSClient_PCL.src.Models.MicrosoftStore
{
    public sealed class GetMicrosoftStoreTokenRequest
    {
        public String Email { get; set; }
        public String Token { get; set; }
    }
}
