/*
 * Backs the about page; its generated CloseCommand asks the navigation service, looked up on each
 * use, to go back.
 */
using CommunityToolkit.Mvvm.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;

namespace QUANOLIO_RICH.ViewModels;
public partial class AboutViewModel {
	INavigationService NavigationService => this.GetService<INavigationService>();
	public AboutViewModel() {
	}

	[RelayCommand]
	void Close() {
		this.NavigationService.GoBack();
	}
}
