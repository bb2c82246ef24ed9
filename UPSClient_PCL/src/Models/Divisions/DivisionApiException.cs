/*
 * Wraps a set of division error codes in an exception and turns them into readable text, one line
 * per recognised code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UPSClient_PCL.Models;

namespace UPSClient_PCL.src.Models.Divisions
{
    public class DivisionApiException : Exception
    {
        public DivisionApiException(IEnumerable<BaseDivisionResponse.ErrorTypes> errors)
        {
            // Copies the sequence into an array, so a lazy source is enumerated once; passing null
            // makes ToArray throw.
            Errors = errors.ToArray();
        }

        public BaseDivisionResponse.ErrorTypes[] Errors { get; private set; }

        public override String ToString()
        {
            var result = new StringBuilder();

            foreach (var error in Errors)
            {
                // Only DivisionNameAlreadyUsed adds a line, so any other code adds nothing and the
                // result may be an empty string.
                switch (error)
                {
                    case BaseDivisionResponse.ErrorTypes.DivisionNameAlreadyUsed:
                        result.AppendLine("Division Name already used!");
                        break;
                }
            }

            return result.ToString();
        }
    }
}
