namespace Velvario.CommonAppLogic {
    /// <summary>
    /// Display data of a Gantt chart's timescale header.
    /// </summary>
    public class TimescaleViewModelPackage : IViewModelPackage {
    }
}
