/*
 * Declares a contract that builds a view-model package from an MPPFile.
 */
using ValdeTra.Mpp;

namespace Velvario.CommonAppLogic {
    public interface IViewModel {
        IViewModelPackage GenerateViewModelPackage(MPPFile mppFile);
    }
}
