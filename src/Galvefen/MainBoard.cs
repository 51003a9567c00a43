/*
 * The main board's OS image: its date is kept as text such as "2016-08-01" under
 * HKEY_LOCAL_MACHINE\GALVEFEN\MAINBOARD, value ImageVersion.
 */
using System;
using Microsoft.Win32;

namespace Galvefen
{
    public class MainBoard
    {
        /// <summary>
        /// The image's date, or DateTime.MinValue where it is missing or no date.
        /// </summary>
        public static DateTime GetImageVersion()
        {
            string strData = RegistryTool.LoadConfig(Registry.LocalMachine, "GALVEFEN",
                "MAINBOARD", "ImageVersion", "");
            DateTime dt;
            if (DateTime.TryParse(strData, out dt))
                return dt;
            return DateTime.MinValue;
        }
    }
}
