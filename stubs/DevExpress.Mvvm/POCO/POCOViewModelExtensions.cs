// Stand-in for DevExpress.Mvvm.POCO (not the maker's code): GetService<T> for view models,
// answered from the services that views registered (see Native.ViewModelServiceRegistry).
using DevExpress.Mvvm.Native;

namespace DevExpress.Mvvm.POCO;

public static class POCOViewModelExtensions
{
    public static T GetService<T>(this object viewModel) where T : class
        => ViewModelServiceRegistry.Find<T>(viewModel);
}
