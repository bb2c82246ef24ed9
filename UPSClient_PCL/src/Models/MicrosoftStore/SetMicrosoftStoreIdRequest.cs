/*
 * Carries a Microsoft Store id together with the email and token sent with it.
 */
using System;

namespace UPSClient_PCL.src.Models.MicrosoftStore
{
    public sealed class SetMicrosoftStoreIdRequest
    {
        public String MicrosoftStoreId { get; set; }
        public String Email { get; set; }
        public String Token { get; set; }
    }
}
