/*
 * Base view models for device detail pages that depend on the signed-in user's roles, in a generic
 * and a non-generic form with the same body. Each one subscribes to the authentication client's
 * change event in its constructor. When that event fires, it announces a UserRoles change and then
 * calls the overridable AuthenticationChangedAsync hook.
 */
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.NetStd.Communication.Protocol.Modbus;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;
using softaware.ViewPort.Core;
using System.Runtime.CompilerServices;
using WPFLocalizeExtension.Engine;
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
	public abstract class DeviceDetailAuthViewModelBase<TViewModel> : DeviceDetailViewModelBase<TViewModel>
		where TViewModel : NotifyPropertyChanged

	{
    private readonly Auth0ClientService auth0Client;


		protected DeviceDetailAuthViewModelBase(IComDeviceManager deviceManager,Auth0ClientService auth0Client) : base(deviceManager)
		{
      this.auth0Client = auth0Client;
      auth0Client.AuthenticationChangedEvent += AuthenticationChangedEvent;
    }


		/// <summary>
		/// Read through from the client service on every access; the change event below prompts
		/// bindings to read it again.
		/// </summary>
		public HashSet<PCS10Role> UserRoles => auth0Client.UserRoles;

    /// <summary>
    /// The default hook does nothing; derived view models override it to react after UserRoles has
    /// been re-announced.
    /// </summary>
    protected virtual Task AuthenticationChangedAsync()
    {
      return Task.CompletedTask;
    }
		#region Private Methods
    private Task AuthenticationChangedEvent(object? sender, EventArgs e)
    {
      RaisePropertyChanged(nameof(UserRoles));
      AuthenticationChangedAsync();
      return Task.CompletedTask;
    }
    #endregion


  }

	public abstract class DeviceDetailAuthViewModelBase : DeviceDetailViewModelBase
	{
    private readonly Auth0ClientService auth0Client;


		protected DeviceDetailAuthViewModelBase(IComDeviceManager deviceManager, Auth0ClientService auth0Client) : base(deviceManager)
		{
      this.auth0Client = auth0Client;
      auth0Client.AuthenticationChangedEvent += AuthenticationChangedEvent;
    }


		/// <summary>
		/// Same read-through as in the generic class; bindings refresh when the handler below
		/// raises the change.
		/// </summary>
		public HashSet<PCS10Role> UserRoles => auth0Client.UserRoles;

    protected virtual Task AuthenticationChangedAsync()
    {
      return Task.CompletedTask;
    }
		#region Private Methods
    private Task AuthenticationChangedEvent(object? sender, EventArgs e)
    {
      RaisePropertyChanged(nameof(UserRoles));
      AuthenticationChangedAsync();
      return Task.CompletedTask;
    }
    #endregion


  }
}
