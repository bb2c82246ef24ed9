/*
 * Wraps an UpsApiErrorResponse in an exception and exposes it through the Error property, which
 * only the constructor sets.
 */
namespace UPSClient_PCL.src.Errors
{
    using System;

    public class UpsApiException : Exception
    {
        public UpsApiErrorResponse Error { get; private set; }

        public UpsApiException(UpsApiErrorResponse error)
        {
            Error = error;
        }
    }
}
