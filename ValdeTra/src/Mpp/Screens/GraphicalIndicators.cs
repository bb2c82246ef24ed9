namespace ValdeTra.Mpp
{
    /// <summary>
    /// The graphical indicators of a custom field: the field's values are shown as images
    /// instead of text.
    /// </summary>
    public class GraphicalIndicators
    {
    }

    public partial class CustomField
    {
        /// <summary>The field's graphical indicators; null when its values show as text.</summary>
        public GraphicalIndicators Indicators { get; set; }
    }
}
