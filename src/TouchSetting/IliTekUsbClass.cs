/*
 * Registers IliTekUsb.DLL, with prefix "ILI", as a client driver by writing values under
 * HKEY_LOCAL_MACHINE\Drivers for one HID client-driver key and a list of HID and USB load-client
 * paths. IliTekUsbRegSetting is the entry point: it writes the client-driver key with an order
 * value and three flags, then calls the private helper once per load-client path. SaveConfig
 * creates missing keys and overwrites existing values, so repeated runs leave the same entries.
 */
using Microsoft.Win32;
using System.Windows.Forms;

using Galvefen;

namespace TouchSetting
{
    class IliTekUsbClass
    {
        /// <summary>
        /// The name is joined under "Drivers", so each call writes Prefix and DLL to
        /// HKLM\Drivers\&lt;name&gt;, plus Order as a DWORD only when bOrder is true.
        /// </summary>
        private static void IliTekRegDefaultIdSetting(string name, bool bOrder)
        {
            //Drivers
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", name, "Prefix", "ILI");
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", name, "DLL", "IliTekUsb.DLL");
            if (bOrder)
                RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", name, "Order", 597);
        }
        public static void IliTekUsbRegSetting()
        {
            //Drivers
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "HID\\ClientDrivers\\IliTekUsb", "Prefix", "ILI");
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "HID\\ClientDrivers\\IliTekUsb", "DLL", "IliTekUsb.DLL");
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "HID\\ClientDrivers\\IliTekUsb", "Order", 597);
			
			RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "HID\\ClientDrivers\\IliTekUsb", "EnableDbgMsg", 0);
			RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "HID\\ClientDrivers\\IliTekUsb", "EnableExt", 0);
			RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "HID\\ClientDrivers\\IliTekUsb", "EnableRdInfo", 0);

            IliTekRegDefaultIdSetting("HID\\LoadClients\\Default\\Default\\65280_1\\IliTekUsb", true);
            IliTekRegDefaultIdSetting("HID\\LoadClients\\Default\\Default\\65440_1\\IliTekUsb", true);
            IliTekRegDefaultIdSetting("HID\\LoadClients\\8746_1\\Default\\65280_1\\IliTekUsb", true);
            IliTekRegDefaultIdSetting("HID\\LoadClients\\8746_1\\Default\\65440_1\\IliTekUsb", true);

            // This HID path and the USB paths below get Prefix and DLL but no Order value.
            IliTekRegDefaultIdSetting("HID\\LoadClients\\Default\\Default\\1_0\\IliTekUsb", false);

            IliTekRegDefaultIdSetting("USB\\ClientDrivers\\IliTekUsb", false);
            IliTekRegDefaultIdSetting("USB\\LoadClients\\8746_3\\Default\\Default\\IliTekUsb", false);
            IliTekRegDefaultIdSetting("USB\\LoadClients\\8746_16\\Default\\Default\\IliTekUsb", false);

        }
    }
}
