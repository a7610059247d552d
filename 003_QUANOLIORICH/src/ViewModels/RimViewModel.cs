using System;
using System.Net;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using RimHttpClient;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.ViewModels;

/// <summary>
/// One RIM web function (a menu entry such as "aemter" or "vorlagen/2500/...") shown in the
/// browser, signed in with a session the client creates.
/// </summary>
public partial class RimViewModel : ObservableObject
{
	private readonly IRimHttpClient rimHttpClient;

	private readonly ICredentialsServiceRich credentials;

	private readonly string endpoint;

	/// <summary>
	/// The entry's menu name, or the system's name for the start page.
	/// </summary>
	public string Title { get; }

	/// <summary>
	/// A path gets a closing slash; an endpoint with a query (such as "tops?id=1") is left as it is.
	/// </summary>
	public Uri Url => new(credentials.RimUrl.TrimEnd('/') + "/" + endpoint + (endpoint == string.Empty || endpoint.Contains('?') ? string.Empty : "/"));

	public RimViewModel() : this(App.ServiceProvider, string.Empty) { }

	public RimViewModel(string endpoint) : this(App.ServiceProvider, endpoint) { }

	public RimViewModel(IServiceProvider services, string endpoint)
	{
		rimHttpClient = services.GetRequiredService<IRimHttpClient>();
		credentials = services.GetRequiredService<ICredentialsServiceRich>();
		this.endpoint = endpoint.Trim('/');
		Title = this.endpoint == string.Empty
			? services.GetRequiredService<IStringsProvider>().GetString("main.title.ratsinfo")
			: services.GetRequiredService<IUserSettingsProvider>().ReadString("menu." + this.endpoint, this.endpoint);
	}

	/// <summary>
	/// The session cookie the browser needs for <see cref="Url"/>.
	/// </summary>
	public async Task<Cookie> CreateSessionCookie()
	{
		CreateSessionModel session = await rimHttpClient.CreateSession();
		return new Cookie(session.SessionName, session.SessionID, "/", Url.Host);
	}
}
