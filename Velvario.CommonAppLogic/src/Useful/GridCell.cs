using System.Collections.Generic;

namespace Velvario.CommonAppLogic.Useful {
    /// <summary>
    /// One cell of a view's grid as handed to a renderer: its field, size, indent, text and
    /// CSS-like style entries (font-weight, color, ...).
    /// </summary>
    public class GridCell {
        public int FieldType { get; set; }
        public bool IsFixed { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Offset { get; set; }
        public string Content { get; set; }
        public Dictionary<string, string> Style { get; } = new Dictionary<string, string>();
    }
}
