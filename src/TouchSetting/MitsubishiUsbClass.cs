/*
 * Writes a fixed set of touch-driver values under the LocalMachine registry's Drivers key through
 * RegistryTool, and can remove one of them again. The setting method stores the driver library
 * name under both a HID load-clients path and the built-in touch key, then fills the built-in key
 * with string, numeric and string-array values. The delete method removes only the DLL value from
 * the built-in key and leaves the other values in place.
 */
using System;
using Microsoft.Win32;
using Galvefen;

namespace TouchSetting
{
    class MitsubishiUsbClass
    {
        public static void MitsubishiUsbRegSetting()
        {
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "HID\\LoadClients\\1747_25600\\0_4\\13_4\\TouchScreen", 
                                    "DLL", "mitsubishi_mtouch_ser_hid.dll");
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", 
                                    "DLL", "mitsubishi_mtouch_ser_hid.dll");
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", "Prefix", "TCH");
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", "Flags", 0x8);
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", "Index", 0x1);
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", "Order", 0x25);

            string[] aIClass = new string[2];
            aIClass[0] = "{25121442-08CA-48dd-91CC-BFC9F790027C}";
            aIClass[1] = "{A32942B7-920C-486b-B0E6-92A702A99B35}";
            // Both interface class identifiers are stored together as a single string-array value.
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", "IClass", aIClass);

            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", "Priority256", 0x6D);
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", "SysIntr", 0x0);
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", "InitialSamplesDropped", 0x02);
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", "SampleRate", 0xC8);
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", "Beep", 0x1);
            RegistryTool.SaveConfig(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", "Cursor", 0x1);
        }

        public static void MitsubishiUsbRegDeleteSetting()
        {
            RegistryTool.DeleteSubKeyValue(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", "DLL");
        }
    }
}
