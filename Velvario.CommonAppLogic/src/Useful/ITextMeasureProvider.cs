/*
 * Declares a contract that returns the measured MPPSize of a text string.
 */
using ValdeTra.Mpp;

namespace Velvario.CommonAppLogic.Useful {
    public interface ITextMeasureProvider {
        /// <summary>
        /// Extra arguments are optional and default to null.
        /// </summary>
        MPPSize measureText(string text, object[] args = null);
    }
}
