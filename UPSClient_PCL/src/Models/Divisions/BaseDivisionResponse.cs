using System.Collections.Generic;

namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Errors starts as an empty list, so a reply without errors reads as Count == 0.
    /// </summary>
    public class BaseDivisionResponse
    {
        public enum ErrorTypes
        {
            DivisionNameAlreadyUsed
        }

        public List<ErrorTypes> Errors { get; set; } = new List<ErrorTypes>();
    }
}
