namespace Velvario.CommonAppLogic {
    /// <summary>
    /// Display data produced by an <see cref="IViewModel"/> for one part of a view.
    /// </summary>
    public interface IViewModelPackage {
    }
}
