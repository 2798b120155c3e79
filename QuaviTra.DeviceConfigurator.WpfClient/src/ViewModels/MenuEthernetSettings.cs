/*
 * Keeps ethernet address settings in two forms: a list of setting objects and an observable list
 * of editable address view models built from it. InitAddressViewModels turns the settings into
 * view models, and UpdateInternalData later copies the edited octets back into the settings by
 * index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using Strings = QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings.Strings;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels
{
  using Device;
  using System.Net;

  public class MenuEthernetSettings : softaware.ViewPort.Core.NotifyPropertyChanged
  {
    private ObservableCollection<IPAddressViewModel> addressesToScan;
    private List<IpAddressSetting> ipAddresses;

    public ObservableCollection<IPAddressViewModel> AddressesToScan
    {
      get => addressesToScan;
      // The private setter raises no change notice, so InitAddressViewModels announces the new
      // list itself.
      private set => addressesToScan = value;
    }

    public List<IpAddressSetting> IpAddresses
    {
      get => this.ipAddresses;
      set => SetProperty(ref this.ipAddresses, value);
    }

    /// <summary>
    /// Copies only as many entries as both lists share and skips null view models; with three
    /// settings and two view models, only settings 0 and 1 are updated.
    /// </summary>
    public void UpdateInternalData()
    {
      for (int i = 0; i < ipAddresses.Count; i++)
      {
        if (i >= AddressesToScan.Count)
          break;

        var vmData = AddressesToScan[i];
        if (vmData is null)
          continue;

        ipAddresses[i].PartA = vmData.PartA;
        ipAddresses[i].PartB = vmData.PartB;
        ipAddresses[i].PartC = vmData.PartC;
        ipAddresses[i].PartD = vmData.PartD;
      }
    }

    public void InitAddressViewModels()
    {
      addressesToScan = new ObservableCollection<IPAddressViewModel>();
      IpAddressSetting firstEntry = this.IpAddresses.FirstOrDefault();
      // The first setting keeps its own name and is passed false, while the others get a numbered
      // custom name and true; the setting at index 2 is labelled with the custom name followed by
      // 2.
      addressesToScan.Add(new IPAddressViewModel(new IPAddress(new[] {firstEntry.PartA, firstEntry.PartB, firstEntry.PartC, firstEntry.PartD }), firstEntry.Name, false));
      for (int cnt = 1; cnt < IpAddresses.Count; cnt++)
        addressesToScan.Add(new IPAddressViewModel(new IPAddress(
          new[] { IpAddresses[cnt].PartA,
                  IpAddresses[cnt].PartB,
                  IpAddresses[cnt].PartC,
                  IpAddresses[cnt].PartD }),
          $"{Strings.MainMenu_PortSettings_Ethernet_CustomIpName} {cnt}",
          true));

      RaisePropertyChanged(() => AddressesToScan);
    }
  }
}
