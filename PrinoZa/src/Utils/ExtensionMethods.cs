namespace PrinoZa.Utils.ExtensionMethods
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Maps the file's currency symbol position (0 "$1", 1 "1$", 2 "$ 1", 3 "1 $") to the
        /// Project Server value.
        /// </summary>
        public static ProjectConsumer.CurrencySymbolPosition ToCSOMSymbolPosition(this int symbolPosition)
        {
            return (ProjectConsumer.CurrencySymbolPosition)(symbolPosition + 1);
        }
    }
}
