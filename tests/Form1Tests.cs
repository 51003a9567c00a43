/*
 * Tests that drive a shown Form1 through its named controls, with the registry emptied by
 * RegistryBackup at the start of each test. Form1StartTests seed registry values first and then
 * open the form, checking which options it shows, checks and enables. TouchSetAndPowerResetTests
 * choose a touch type and press the set button. They then check that the form has closed and which
 * registry values it wrote. The order inside each test matters: back up, seed, show, act, and only
 * then read the registry back.
 */
using System.Windows.Forms;
using Galvefen;
using Microsoft.Win32;
using TouchSetting;
using Xunit;

namespace Tests
{
    public class Form1StartTests
    {
        [Fact]
        public void StartShowsTheStoredRs232cSetting()
        {
            // Empties the keys the form reads, so only the values seeded below exist, and puts the
            // originals back when disposed.
            using (new RegistryBackup())
            {
                RegistryTool.SaveConfig(Registry.LocalMachine, "HARDWARE", "DEVICEMAP\\TOUCH", "DriverName", "Touchs.dll");
                // A Context of 3 is expected to show up as COM port 3 in numericUpDown_ComPort.
                RegistryTool.SaveConfig(Registry.LocalMachine, "DRIVERS", "BuiltIn\\TouchKit1", "Context", 3);
                // Seeding has to come before Show, because the asserts check what the form shows
                // right after it opens.
                using (Form1 form = Forms.Show())
                {
                    Assert.True(Forms.Find<CheckBox>(form, "checkBox_UseUSB_Touch").Checked);
                    Assert.True(Forms.Find<RadioButton>(form, "radioButton_RS232C_Touch").Checked);
                    Assert.Equal(3, Forms.Find<NumericUpDown>(form, "numericUpDown_ComPort").Value);
                }
            }
        }

        /// <summary>
        /// The cut-off day itself does not count: an image dated 2016-07-20 leaves the internal
        /// RS232C option disabled, and 2016-07-21 enables it.
        /// </summary>
        [Theory]
        [InlineData("2016-07-20", false)]
        [InlineData("2016-07-21", true)]
        public void Rs232cInternalNeedsAnImageAfter20160720(string imageVersion, bool enabled)
        {
            using (new RegistryBackup())
            {
                RegistryTool.SaveConfig(Registry.LocalMachine, "HARDWARE", "DEVICEMAP\\TOUCH", "DriverName", "Touchs.dll");
                // This is the text that MainBoard.GetImageVersion parses into a date.
                RegistryTool.SaveConfig(Registry.LocalMachine, "GALVEFEN", "MAINBOARD", "ImageVersion", imageVersion);
                using (Form1 form = Forms.Show())
                    Assert.Equal(enabled, Forms.Find<RadioButton>(form, "radioButton_RS232C_LOCAL").Enabled);
            }
        }

        [Fact]
        public void WithoutDriverNameExternalOptionsAreOffAndTouchSetWaitsForAChange()
        {
            using (new RegistryBackup())
            {
                // Nothing is seeded here, so every key the form reads is missing.
                using (Form1 form = Forms.Show())
                {
                    Assert.False(Forms.Find<CheckBox>(form, "checkBox_UseUSB_Touch").Checked);
                    Assert.False(Forms.Find<RadioButton>(form, "radioButton_USB_Touch").Enabled);
                    Assert.False(Forms.Find<RadioButton>(form, "radioButton_RS232C_Touch").Enabled);
                    Button touchSet = Forms.Find<Button>(form, "button_TouchSetAndReset");
                    Assert.False(touchSet.Enabled);
                    // Choosing manual selection is the change that turns the set button on.
                    Forms.Find<RadioButton>(form, "radioButton_ManualSelection").Checked = true;
                    Assert.True(touchSet.Enabled);
                }
            }
        }
    }

    public class TouchSetAndPowerResetTests
    {
        /// <summary>
        /// Creates the given driver files, then ticks the USB option, picks the touch type and sets
        /// COM port 2 before pressing the set button. The files last only as long as the form does.
        /// The caller's RegistryBackup must already be in place, because the press writes to the
        /// registry.
        /// </summary>
        static void PressTouchSet(string touchType, params string[] driverFiles)
        {
            using (new DriverFiles(driverFiles))
            using (Form1 form = Forms.Show())
            {
                Forms.Find<CheckBox>(form, "checkBox_UseUSB_Touch").Checked = true;
                Forms.Find<RadioButton>(form, touchType).Checked = true;
                Forms.Find<NumericUpDown>(form, "numericUpDown_ComPort").Value = 2;
                Forms.Find<Button>(form, "button_TouchSetAndReset").PerformClick();
                // Pumps pending messages before checking that pressing the button closed and
                // disposed the form.
                Application.DoEvents();
                Assert.True(form.IsDisposed);
            }
        }

        /// <summary>
        /// The empty default makes a missing value read as "" and fail the Equal visibly.
        /// </summary>
        static string Load(RegistryKey hive, string app, string sub, string item)
        {
            return RegistryTool.LoadConfig(hive, app, sub, item, "");
        }

        [Fact]
        public void UsbType()
        {
            using (new RegistryBackup())
            {
                // With both files present, the USB type is expected to name Touchp.dll as the
                // driver.
                PressTouchSet("radioButton_USB_Touch", "UsbTouch.dll", "Touchp.dll");
                Assert.Equal("Touchp.dll", Load(Registry.LocalMachine, "HARDWARE", "DEVICEMAP\\TOUCH", "DriverName"));
                Assert.Equal("2052,2019 867,3189 868,854 3223,840 3233,3184",
                    Load(Registry.LocalMachine, "HARDWARE", "DEVICEMAP\\TOUCH", "CalibrationData"));
            }
        }

        [Fact]
        public void Rs232cType()
        {
            using (new RegistryBackup())
            {
                PressTouchSet("radioButton_RS232C_Touch", "TouchKit.dll", "Touchs.dll");
                Assert.Equal("Touchs.dll", Load(Registry.LocalMachine, "HARDWARE", "DEVICEMAP\\TOUCH", "DriverName"));
                // The "2" comes from the COM port set in PressTouchSet; LoadConfig with a string
                // default returns it as text.
                Assert.Equal("2", Load(Registry.LocalMachine, "DRIVERS", "BuiltIn\\TouchKit1", "Context"));
                Assert.Equal("TouchKit.dll", Load(Registry.LocalMachine, "DRIVERS", "BuiltIn\\TouchKit1", "Dll"));
            }
        }

        [Fact]
        public void Rs232cInternal()
        {
            using (new RegistryBackup())
            {
                // An image date after 2016-07-20 is needed, since otherwise the internal RS232C
                // option stays disabled and cannot be chosen.
                RegistryTool.SaveConfig(Registry.LocalMachine, "GALVEFEN", "MAINBOARD", "ImageVersion", "2016-08-01");
                PressTouchSet("radioButton_RS232C_LOCAL");
                // The internal type writes under the current user, not the local machine, with the
                // COM port of 2 stored as ComPortNo.
                Assert.Equal("2", Load(Registry.CurrentUser, "GALVEFEN", "TOUCH", "chipType"));
                Assert.Equal("2", Load(Registry.CurrentUser, "GALVEFEN", "TOUCH", "ComPortNo"));
                Assert.Equal("5", Load(Registry.CurrentUser, "GALVEFEN", "TOUCH", "MaxReadCount"));
            }
        }

        [Fact]
        public void MitsubishiUsb()
        {
            using (new RegistryBackup())
            {
                PressTouchSet("radioButton_Mitsubishi_USB", "mitsubishi_tchcaldll.dll", "mitsubishi_mtouch_ser_hid.dll");
                Assert.Equal("mitsubishi_tchcaldll.dll", Load(Registry.LocalMachine, "System", "GWE\\TouchProxy", "tchcaldll"));
                Assert.Equal("mitsubishi_mtouch_ser_hid.dll",
                    Load(Registry.LocalMachine, "Drivers", "HID\\LoadClients\\1747_25600\\0_4\\13_4\\TouchScreen", "DLL"));
                Assert.Equal("mitsubishi_mtouch_ser_hid.dll", Load(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", "DLL"));
                Assert.Equal("37", Load(Registry.LocalMachine, "Drivers", "BuiltIn\\Touch", "Order"));
            }
        }

        [Fact]
        public void IliTekUsb()
        {
            using (new RegistryBackup())
            {
                PressTouchSet("radioButton_ILITEK_USB", "IliTekUsb.dll");
                Assert.Equal("IliTekUsb.dll", Load(Registry.LocalMachine, "HARDWARE", "DEVICEMAP\\TOUCH", "DriverName"));
                Assert.Equal("597", Load(Registry.LocalMachine, "Drivers", "HID\\ClientDrivers\\IliTekUsb", "Order"));
                Assert.Equal("IliTekUsb.DLL", Load(Registry.LocalMachine, "Drivers", "USB\\LoadClients\\8746_16\\Default\\Default\\IliTekUsb", "DLL"));
            }
        }

        [Fact]
        public void NoExternalTouchManualTi2007()
        {
            using (new RegistryBackup())
            {
                // Without driver files or a driver name the external options stay off, so manual
                // selection is what enables the set button.
                using (Form1 form = Forms.Show())
                {
                    Forms.Find<RadioButton>(form, "radioButton_ManualSelection").Checked = true;
                    Forms.Find<RadioButton>(form, "radioButton_TI2007").Checked = true;
                    Forms.Find<Button>(form, "button_TouchSetAndReset").PerformClick();
                    Application.DoEvents();
                    Assert.True(form.IsDisposed);
                }
                // The manual choice is expected as ManualDetect 1 with chipType 1.
                Assert.Equal("1", Load(Registry.CurrentUser, "GALVEFEN", "TOUCH", "ManualDetect"));
                Assert.Equal("1", Load(Registry.CurrentUser, "GALVEFEN", "TOUCH", "chipType"));
            }
        }
    }
}
