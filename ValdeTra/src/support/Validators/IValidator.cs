namespace ValdeTra.support.Validators
{
    /// <summary>
    /// Reads what the user typed into a duration box as an amount and a time unit.
    /// </summary>
    public interface IValidator
    {
        /// <summary>
        /// Throws FormatException, with a message in the user's language, when the text is not valid.
        /// </summary>
        Duration GetValidatedUserInput(string userInput);
    }
}
