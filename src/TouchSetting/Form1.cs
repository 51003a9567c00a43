/*
 * Lets the user choose how the touch panel is driven and writes that choice to the registry before
 * starting a power reset. The choices are the internal chip, with automatic or manual chip choice,
 * or an external touch device of one of five numbered types. On load the form reads the current
 * driver name, chip type, port and sensitivity from the registry into the controls and keeps
 * copies in the Old fields. Every control change goes through setChipTouchEnableDisable, which
 * enables the groups that fit the external-touch checkbox and refreshes whether the set button is
 * usable by comparing the controls with those copies. Pressing that button saves the
 * external-touch settings first, stopping if a needed driver file is missing, then the chip
 * settings, then runs the reset tool and closes.
 */
using System;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using Galvefen;

namespace TouchSetting
{
	/// <summary>
	/// The Old fields are written once in Form1_Load and read by the save and change-check methods,
	/// so they always describe the state at load, not the last save.
	/// </summary>
	public class Form1 : Form
	{
        private Button button_TouchSetAndReset;
        private Button button_Close;
        private Galvefen.Control.GroupBox groupBox_TouchType;
        private Galvefen.Control.GroupBox groupBox_TouchChipSelection;
        private RadioButton radioButton_AK4183;
        private RadioButton radioButton_TI2007;
        private Galvefen.Control.GroupBox groupBox_ChipType;
        private RadioButton radioButton_AutoSelection;
        private RadioButton radioButton_ManualSelection;
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private RadioButton radioButton_USB_Touch;
        private RadioButton radioButton_RS232C_Touch;
        private CheckBox checkBox_UseUSB_Touch;
        private Label label1;
        private NumericUpDown numericUpDown_ComPort;
        private RadioButton radioButton_RS232C_LOCAL;
        private Label label2;
        private NumericUpDown numericUpDown_Sensitivity;
        private RadioButton radioButton_Mitsubishi_USB;
        private RadioButton radioButton_ILITEK_USB;
        /// <summary>
        /// Detection mode at load, 1 for manual and 0 for auto; stays 0 when ManualDetect is absent
        /// or not a number.
        /// </summary>
        private int nTouchSelectionOld;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Checkbox state after Form1_Load has read the driver name, compared with the live
        /// checkbox to tell whether external touch was switched on or off.
        /// </summary>
        private bool bExTouchDataOldValue = false;
        /// <summary>
        /// Also takes 2 for the internal RS232C driver, which getAndSaveChipTouchData stores when
        /// that external type is chosen.
        /// </summary>
        private int nChipOldType = 0;    // 0:AK4183, 1:TI2007
        /// <summary>
        /// External type at load in the numbering shared by setRadioButtonUsbRs232cTouch,
        /// getAndSaveUSBTouchData and checkSettingChanged: 0 USB, 1 RS232C, 2 internal RS232C, 3
        /// and 4 the two capacitive USB types.
        /// </summary>
        private int nExTouchOldType = 0;
        /// <summary>
        /// Both defaults are overwritten in Form1_Load with the control values, so they match
        /// whatever the registry supplied.
        /// </summary>
        private int nComPortOldNo = 6;
        private int nSensitivityOldVal = 5;

        /// <summary>
        /// Set in Form1_Load from the board image version; while false the internal RS232C button
        /// is never enabled and a stored chip type 2 is read as 0.
        /// </summary>
        private bool bNew232InternalDriver = false;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The radio buttons sit in three panels so each panel is its own exclusive group:
        /// detection mode, chip, and the five external types. The group boxes are added to the form
        /// last, so they lie behind the panels as frames. Sensitivity runs 2 to 50 with default 5,
        /// and port 1 to 6 with default 6. Setting Value outside these ranges throws, which the
        /// catch blocks in Form1_Load absorb.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_TouchSetAndReset = new Button();
            this.button_Close = new Button();
            this.radioButton_AK4183 = new RadioButton();
            this.radioButton_TI2007 = new RadioButton();
            this.radioButton_AutoSelection = new RadioButton();
            this.radioButton_ManualSelection = new RadioButton();
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.panel3 = new Panel();
            this.radioButton_Mitsubishi_USB = new RadioButton();
            this.label2 = new Label();
            this.numericUpDown_Sensitivity = new NumericUpDown();
            this.radioButton_RS232C_LOCAL = new RadioButton();
            this.label1 = new Label();
            this.numericUpDown_ComPort = new NumericUpDown();
            this.radioButton_USB_Touch = new RadioButton();
            this.radioButton_RS232C_Touch = new RadioButton();
            this.checkBox_UseUSB_Touch = new CheckBox();
            this.groupBox_TouchType = new Galvefen.Control.GroupBox();
            this.groupBox_ChipType = new Galvefen.Control.GroupBox();
            this.groupBox_TouchChipSelection = new Galvefen.Control.GroupBox();
            this.radioButton_ILITEK_USB = new RadioButton();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_TouchSetAndReset
            // 
            this.button_TouchSetAndReset.Location = new Point(23, 286);
            this.button_TouchSetAndReset.Name = "button_TouchSetAndReset";
            this.button_TouchSetAndReset.Size = new Size(190, 37);
            this.button_TouchSetAndReset.TabIndex = 0;
            this.button_TouchSetAndReset.Text = "Touch Set and Power Reset";
            this.button_TouchSetAndReset.Click += new EventHandler(this.button_TouchSetAndReset_Click);
            // 
            // button_Close
            // 
            this.button_Close.Location = new Point(270, 286);
            this.button_Close.Name = "button_Close";
            this.button_Close.Size = new Size(143, 37);
            this.button_Close.TabIndex = 1;
            this.button_Close.Text = "Close";
            this.button_Close.Click += new EventHandler(this.button_Close_Click);
            // 
            // radioButton_AK4183
            // 
            this.radioButton_AK4183.Location = new Point(1, 6);
            this.radioButton_AK4183.Name = "radioButton_AK4183";
            this.radioButton_AK4183.Size = new Size(100, 20);
            this.radioButton_AK4183.TabIndex = 26;
            this.radioButton_AK4183.Text = "AK4183 chip";
            this.radioButton_AK4183.CheckedChanged += new EventHandler(this.radioButton_AK4183_CheckedChanged);
            // 
            // radioButton_TI2007
            // 
            this.radioButton_TI2007.Location = new Point(1, 28);
            this.radioButton_TI2007.Name = "radioButton_TI2007";
            this.radioButton_TI2007.Size = new Size(100, 20);
            this.radioButton_TI2007.TabIndex = 27;
            this.radioButton_TI2007.Text = "TI2007 chip";
            this.radioButton_TI2007.CheckedChanged += new EventHandler(this.radioButton_TI2007_CheckedChanged);
            // 
            // radioButton_AutoSelection
            // 
            this.radioButton_AutoSelection.Location = new Point(1, 5);
            this.radioButton_AutoSelection.Name = "radioButton_AutoSelection";
            this.radioButton_AutoSelection.Size = new Size(117, 20);
            this.radioButton_AutoSelection.TabIndex = 29;
            this.radioButton_AutoSelection.Text = "Auto selection";
            this.radioButton_AutoSelection.CheckedChanged += new EventHandler(this.radioButton_AutoSelection_CheckedChanged);
            // 
            // radioButton_ManualSelection
            // 
            this.radioButton_ManualSelection.Location = new Point(1, 31);
            this.radioButton_ManualSelection.Name = "radioButton_ManualSelection";
            this.radioButton_ManualSelection.Size = new Size(134, 20);
            this.radioButton_ManualSelection.TabIndex = 30;
            this.radioButton_ManualSelection.Text = "Manual selection";
            this.radioButton_ManualSelection.CheckedChanged += new EventHandler(this.radioButton_ManualSelection_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioButton_AutoSelection);
            this.panel1.Controls.Add(this.radioButton_ManualSelection);
            this.panel1.Location = new Point(29, 52);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(148, 57);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.radioButton_AK4183);
            this.panel2.Controls.Add(this.radioButton_TI2007);
            this.panel2.Location = new Point(46, 146);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(106, 52);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.radioButton_ILITEK_USB);
            this.panel3.Controls.Add(this.radioButton_Mitsubishi_USB);
            this.panel3.Controls.Add(this.label2);
            this.panel3.Controls.Add(this.numericUpDown_Sensitivity);
            this.panel3.Controls.Add(this.radioButton_RS232C_LOCAL);
            this.panel3.Controls.Add(this.label1);
            this.panel3.Controls.Add(this.numericUpDown_ComPort);
            this.panel3.Controls.Add(this.radioButton_USB_Touch);
            this.panel3.Controls.Add(this.radioButton_RS232C_Touch);
            this.panel3.Location = new Point(216, 56);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(206, 206);
            // 
            // radioButton_Mitsubishi_USB
            // 
            this.radioButton_Mitsubishi_USB.Location = new Point(15, 150);
            this.radioButton_Mitsubishi_USB.Name = "radioButton_Mitsubishi_USB";
            this.radioButton_Mitsubishi_USB.Size = new Size(188, 20);
            this.radioButton_Mitsubishi_USB.TabIndex = 34;
            this.radioButton_Mitsubishi_USB.Text = "Mitsubishi USB(Capacitive)";
            this.radioButton_Mitsubishi_USB.CheckedChanged += new EventHandler(this.radioButton_Mitsubishi_USB_CheckedChanged);
            // 
            // label2
            // 
            this.label2.Location = new Point(107, 85);
            this.label2.Name = "label2";
            this.label2.Size = new Size(72, 20);
            this.label2.Text = "Sensitivity";
            this.label2.TextAlign = ContentAlignment.TopRight;
            // 
            // numericUpDown_Sensitivity
            // 
            this.numericUpDown_Sensitivity.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this.numericUpDown_Sensitivity.Location = new Point(113, 108);
            this.numericUpDown_Sensitivity.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.numericUpDown_Sensitivity.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
            this.numericUpDown_Sensitivity.Name = "numericUpDown_Sensitivity";
            this.numericUpDown_Sensitivity.Size = new Size(60, 27);
            this.numericUpDown_Sensitivity.TabIndex = 32;
            this.numericUpDown_Sensitivity.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // radioButton_RS232C_LOCAL
            // 
            this.radioButton_RS232C_LOCAL.Location = new Point(15, 63);
            this.radioButton_RS232C_LOCAL.Name = "radioButton_RS232C_LOCAL";
            this.radioButton_RS232C_LOCAL.Size = new Size(129, 20);
            this.radioButton_RS232C_LOCAL.TabIndex = 29;
            this.radioButton_RS232C_LOCAL.Text = "RS232C Internal";
            this.radioButton_RS232C_LOCAL.CheckedChanged += new EventHandler(this.radioButton_RS232C_LOCAL_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Location = new Point(18, 88);
            this.label1.Name = "label1";
            this.label1.Size = new Size(71, 20);
            this.label1.Text = "Com Port";
            this.label1.TextAlign = ContentAlignment.TopRight;
            // 
            // numericUpDown_ComPort
            // 
            this.numericUpDown_ComPort.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this.numericUpDown_ComPort.Location = new Point(23, 109);
            this.numericUpDown_ComPort.Maximum = new decimal(new int[] { 6, 0, 0, 0 });
            this.numericUpDown_ComPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown_ComPort.Name = "numericUpDown_ComPort";
            this.numericUpDown_ComPort.Size = new Size(63, 27);
            this.numericUpDown_ComPort.TabIndex = 28;
            this.numericUpDown_ComPort.Value = new decimal(new int[] { 6, 0, 0, 0 });
            this.numericUpDown_ComPort.ValueChanged += new EventHandler(this.numericUpDown_ComPort_ValueChanged);
            // 
            // radioButton_USB_Touch
            // 
            this.radioButton_USB_Touch.Location = new Point(15, 9);
            this.radioButton_USB_Touch.Name = "radioButton_USB_Touch";
            this.radioButton_USB_Touch.Size = new Size(94, 20);
            this.radioButton_USB_Touch.TabIndex = 26;
            this.radioButton_USB_Touch.Text = "USB Type";
            this.radioButton_USB_Touch.CheckedChanged += new EventHandler(this.radioButton_USB_Touch_CheckedChanged);
            // 
            // radioButton_RS232C_Touch
            // 
            this.radioButton_RS232C_Touch.Location = new Point(15, 36);
            this.radioButton_RS232C_Touch.Name = "radioButton_RS232C_Touch";
            this.radioButton_RS232C_Touch.Size = new Size(108, 20);
            this.radioButton_RS232C_Touch.TabIndex = 27;
            this.radioButton_RS232C_Touch.Text = "RS232C Type";
            this.radioButton_RS232C_Touch.CheckedChanged += new EventHandler(this.radioButton_RS232C_Touch_CheckedChanged);
            // 
            // checkBox_UseUSB_Touch
            // 
            this.checkBox_UseUSB_Touch.Location = new Point(216, 27);
            this.checkBox_UseUSB_Touch.Name = "checkBox_UseUSB_Touch";
            this.checkBox_UseUSB_Touch.Size = new Size(154, 20);
            this.checkBox_UseUSB_Touch.TabIndex = 2;
            this.checkBox_UseUSB_Touch.Text = "Use External Touch";
            this.checkBox_UseUSB_Touch.CheckStateChanged += new EventHandler(this.checkBox_UseUSB_Touch_CheckStateChanged);
            // 
            // groupBox_TouchType
            // 
            this.groupBox_TouchType.Location = new Point(208, 10);
            this.groupBox_TouchType.Name = "groupBox_TouchType";
            this.groupBox_TouchType.Size = new Size(226, 260);
            this.groupBox_TouchType.TabIndex = 23;
            this.groupBox_TouchType.Text = "Use of External Touch";
            // 
            // groupBox_ChipType
            // 
            this.groupBox_ChipType.Location = new Point(29, 117);
            this.groupBox_ChipType.Name = "groupBox_ChipType";
            this.groupBox_ChipType.Size = new Size(140, 94);
            this.groupBox_ChipType.TabIndex = 28;
            this.groupBox_ChipType.Text = "Chip";
            // 
            // groupBox_TouchChipSelection
            // 
            this.groupBox_TouchChipSelection.Location = new Point(12, 27);
            this.groupBox_TouchChipSelection.Name = "groupBox_TouchChipSelection";
            this.groupBox_TouchChipSelection.Size = new Size(175, 200);
            this.groupBox_TouchChipSelection.TabIndex = 24;
            this.groupBox_TouchChipSelection.Text = "Touch Chip selection";
            // 
            // radioButton_ILITEK_USB
            // 
            this.radioButton_ILITEK_USB.Location = new Point(15, 176);
            this.radioButton_ILITEK_USB.Name = "radioButton_ILITEK_USB";
            this.radioButton_ILITEK_USB.Size = new Size(164, 20);
            this.radioButton_ILITEK_USB.TabIndex = 37;
            this.radioButton_ILITEK_USB.Text = "IliTek USB(Capacitive)";
            this.radioButton_ILITEK_USB.CheckedChanged += new EventHandler(this.radioButton_ILITEK_USB_CheckedChanged);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(449, 337);
            this.Controls.Add(this.button_Close);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.checkBox_UseUSB_Touch);
            this.Controls.Add(this.button_TouchSetAndReset);
            this.Controls.Add(this.groupBox_TouchType);
            this.Controls.Add(this.groupBox_ChipType);
            this.Controls.Add(this.groupBox_TouchChipSelection);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.Text = "Touch Setting";
            this.Load += new EventHandler(this.Form1_Load);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

		/// <summary>
		/// Only builds the controls; registry reading waits for Load, after the window size is set.
		/// </summary>
		public Form1()
		{
			InitializeComponent();
		}

        /// <summary>
        /// True checks manual and false checks auto; each change raises CheckedChanged and so
        /// reruns the enable logic.
        /// </summary>
        private void setRadioButtonAutoManual(bool bSelection)
        {
            radioButton_AutoSelection.Checked = (bSelection) ? false : true;
            radioButton_ManualSelection.Checked = (bSelection) ? true : false;
        }

        /// <summary>
        /// Any value other than 1, including 2 for the internal RS232C driver, checks the first
        /// chip button.
        /// </summary>
        private void setRadioButtonChipType(int nSelection)
        {
            radioButton_AK4183.Checked = (nSelection == 1) ? false : true;
            radioButton_TI2007.Checked = (nSelection == 1) ? true : false;
        }

        /// <summary>
        /// Checks exactly one of the five external-type buttons by the shared numbering; 0 and any
        /// unknown value fall back to USB type.
        /// </summary>
        private void setRadioButtonUsbRs232cTouch(int nSelection)
        {
            if (nSelection == 1)
            {
                radioButton_USB_Touch.Checked = false;
                radioButton_RS232C_Touch.Checked = true;
                radioButton_RS232C_LOCAL.Checked = false;
                radioButton_Mitsubishi_USB.Checked = false;
                radioButton_ILITEK_USB.Checked = false;
            }
            else if (nSelection == 2)
            {
                radioButton_USB_Touch.Checked = false;
                radioButton_RS232C_Touch.Checked = false;
                radioButton_RS232C_LOCAL.Checked = true;
                radioButton_Mitsubishi_USB.Checked = false;
                radioButton_ILITEK_USB.Checked = false;
            }
            else if (nSelection == 3)
            {
                radioButton_USB_Touch.Checked = false;
                radioButton_RS232C_Touch.Checked = false;
                radioButton_RS232C_LOCAL.Checked = false;
                radioButton_Mitsubishi_USB.Checked = true;
                radioButton_ILITEK_USB.Checked = false;
            }
            else if (nSelection == 4)
            {
                radioButton_USB_Touch.Checked = false;
                radioButton_RS232C_Touch.Checked = false;
                radioButton_RS232C_LOCAL.Checked = false;
                radioButton_Mitsubishi_USB.Checked = false;
                radioButton_ILITEK_USB.Checked = true;
            }
            else
            {
                radioButton_USB_Touch.Checked = true;
                radioButton_RS232C_Touch.Checked = false;
                radioButton_RS232C_LOCAL.Checked = false;
                radioButton_Mitsubishi_USB.Checked = false;
                radioButton_ILITEK_USB.Checked = false;
            }
        }

        /// <summary>
        /// Called with the manual state, so the chip choice is editable only while manual selection
        /// is checked.
        /// </summary>
        private void setChipRadioButtonEnableDisable(bool flag)
        {
            radioButton_AK4183.Enabled = flag;
            radioButton_TI2007.Enabled = flag;
        }

        /// <summary>
        /// Reads chipType from the current-user TOUCH key, defaulting to 0. A value that is not a
        /// number leaves 0, anything outside 0 to 2 becomes 0 (for example "5" gives 0), and 2
        /// survives only when bNew232InternalDriver is already set. Form1_Load therefore computes
        /// that flag first.
        /// </summary>
        private void getDefaultDriverChipType()
        {
            nChipOldType = 0;

            string strData = RegistryTool.LoadConfig(Registry.CurrentUser, "GALVEFEN",
                "TOUCH", "chipType", "");

            if (strData != "")
            {
                try
                {
                    nChipOldType = Convert.ToInt32(strData);
                }
                catch
                {
                }
            }

            if (nChipOldType > 2 || nChipOldType < 0)
                nChipOldType = 0;

            if (!bNew232InternalDriver && nChipOldType == 2)
                nChipOldType = 0;
        }

        /// <summary>
        /// Compares the image version from MainBoard.GetImageVersion with a fixed cutoff; only a
        /// strictly later version counts as new, so an equal one returns false.
        /// </summary>
        private bool isNew232InternalDriver()
        {
            DateTime dt1 = new DateTime(2016, 07, 20);
            DateTime dt2 = MainBoard.GetImageVersion();

            if (dt2 > dt1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Detects external type 3 by the touch proxy's calibration DLL value, compared ignoring
        /// case; an empty or different value returns false.
        /// </summary>
        private bool isMitsubishiUsbTouch()
        {
            string strData = RegistryTool.LoadConfig(Registry.LocalMachine, "System",
                "GWE\\TouchProxy", "tchcaldll", "");

            if (strData != "")
            {
                try
                {
                    if (string.Compare(strData, "mitsubishi_tchcaldll.dll", true) == 0)
                        return true;
                }
                catch
                {
                }
            }
            return false;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Fits the window inside the primary screen's working area before positioning it; the
            // height is trimmed first because AutoScroll then needs room for a scroll bar.
            if(Screen.PrimaryScreen.WorkingArea.Height < this.Height)
            {
                this.Height = Screen.PrimaryScreen.WorkingArea.Height;
                this.Width = this.Width + 8;    // for scroll bar
            }
            if(Screen.PrimaryScreen.WorkingArea.Width < this.Width)
            {
                this.Width = Screen.PrimaryScreen.WorkingArea.Width;
            }

            // Centers on each axis that has room and pins to 0 on any axis the window fills.
            // Example: working area 800x480 and window 465x480 fails the width test and passes the
            // height test, giving (400-232, 0) = (168, 0).
            if ((Screen.PrimaryScreen.WorkingArea.Width <= this.Width) && (Screen.PrimaryScreen.WorkingArea.Height <= this.Height))
                this.Location = new Point(0, 0);
            else if (Screen.PrimaryScreen.WorkingArea.Width <= this.Width)
                this.Location = new Point(0, Screen.PrimaryScreen.WorkingArea.Height / 2 - this.Height / 2);
            else if (Screen.PrimaryScreen.WorkingArea.Height <= this.Height)
                this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width / 2 - this.Width / 2, 0);
            else
                this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width / 2 - this.Width / 2, Screen.PrimaryScreen.WorkingArea.Height / 2 - this.Height / 2);

            // Must run before getDefaultDriverChipType, which discards chip type 2 while this flag
            // is false.
            bNew232InternalDriver = isNew232InternalDriver();
            if (!bNew232InternalDriver)
                radioButton_RS232C_LOCAL.Enabled = false;

            getDefaultDriverChipType();

            // The driver name decides the external type: names for types 0, 1 and 4 match
            // directly, type 3 is found through the proxy calibration DLL, and type 2 through the
            // stored chip type. An empty name skips all of this, leaving the checkbox clear and
            // the type at 0.
            string strData = RegistryTool.LoadConfig(Registry.LocalMachine, "HARDWARE",
                "DEVICEMAP\\TOUCH", "DriverName", "");
            if (strData != "")
            {
                try
                {
                    if(string.Compare(strData, "Touchp.dll", true) == 0 || string.Compare(strData, "Touchs.dll", true) == 0)
                    {
                        checkBox_UseUSB_Touch.Checked = true;
                        // Touchs.dll means RS232C type 1 and Touchp.dll means USB type 0.
                        nExTouchOldType = (string.Compare(strData, "Touchs.dll", true) == 0) ? 1 : 0;
                        numericUpDown_Sensitivity.Enabled = false;
                    }
                    else if(string.Compare(strData, "IliTekUsb.dll", true) == 0)
                    {
                        checkBox_UseUSB_Touch.Checked = true;
                        nExTouchOldType = 4;
                        numericUpDown_ComPort.Enabled = false;
                        numericUpDown_Sensitivity.Enabled = false;
                    }
                    else if (isMitsubishiUsbTouch())
                    {
                        checkBox_UseUSB_Touch.Checked = true;
                        nExTouchOldType = 3;
                        numericUpDown_ComPort.Enabled = false;
                        numericUpDown_Sensitivity.Enabled = false;
                    }
                    else if (nChipOldType == 2 && bNew232InternalDriver)
                    {
                        checkBox_UseUSB_Touch.Checked = true;
                        nExTouchOldType = 2;
                    }
                    else
                    {
                        // No known external driver means internal touch; these Enabled values are
                        // recomputed anyway by setChipTouchEnableDisable at the end of the load.
                        checkBox_UseUSB_Touch.Checked = false;
                        radioButton_USB_Touch.Enabled = false;
                        radioButton_RS232C_Touch.Enabled = false;
                        radioButton_RS232C_LOCAL.Enabled = false;
                        radioButton_Mitsubishi_USB.Enabled = false;
                        radioButton_ILITEK_USB.Enabled = false;
                        numericUpDown_ComPort.Enabled = false;
                        numericUpDown_Sensitivity.Enabled = false;
                    }
                }
                catch
                {
                }
            }
            
            // Taken after the branches above, so it reflects the detected external state; the
            // matching type button is then checked.
            bExTouchDataOldValue = checkBox_UseUSB_Touch.Checked;
            setRadioButtonUsbRs232cTouch(nExTouchOldType);
            // Type 2 keeps its port and sensitivity in the current-user TOUCH key, while other
            // types read the port from the TouchKit1 driver's Context value. A non-numeric or
            // out-of-range value throws and is ignored, leaving the control's default of 6 or 5.
            if (nExTouchOldType == 2)
            {
                string strComPortNo = RegistryTool.LoadConfig(Registry.CurrentUser, "GALVEFEN",
                    "TOUCH", "ComPortNo", "");
                if (strComPortNo != "")
                {
                    try
                    {
                        numericUpDown_ComPort.Value = Convert.ToDecimal(strComPortNo);
                    }
                    catch
                    {
                    }
                }
                string strMaxReadCnt = RegistryTool.LoadConfig(Registry.CurrentUser, "GALVEFEN",
                    "TOUCH", "MaxReadCount", "");
                if (strMaxReadCnt != "")
                {
                    try
                    {
                        numericUpDown_Sensitivity.Value = Convert.ToDecimal(strMaxReadCnt);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                string strComPortNo = RegistryTool.LoadConfig(Registry.LocalMachine, "DRIVERS",
                    "BuiltIn\\TouchKit1", "Context", "");
                if (strComPortNo != "")
                {
                    try
                    {
                        numericUpDown_ComPort.Value = Convert.ToDecimal(strComPortNo);
                    }
                    catch
                    {
                    }
                }
            }
            // Read back from the controls so the snapshot holds exactly what the user sees,
            // defaults included.
            nSensitivityOldVal = (int)numericUpDown_Sensitivity.Value;
            nComPortOldNo = (int)numericUpDown_ComPort.Value;

            strData = RegistryTool.LoadConfig(Registry.CurrentUser, "GALVEFEN",
                "TOUCH", "ManualDetect", "");
            if (strData != "")
            {
                try
                {
                    // Any number other than 1 counts as auto.
                    nTouchSelectionOld = (Convert.ToInt32(strData) == 1 ? 1 : 0);
                }
                catch
                {
                }
            }

            // The final setChipTouchEnableDisable call enables the groups for the detected mode
            // and sets the set button from the snapshot just taken.
            setRadioButtonAutoManual(nTouchSelectionOld == 1);
            setRadioButtonChipType(nChipOldType);
            setChipRadioButtonEnableDisable(radioButton_ManualSelection.Checked);

            setChipTouchEnableDisable(!checkBox_UseUSB_Touch.Checked);
        }

        /// <summary>
        /// Counts commas, one per x,y pair, so "100,200 300,400" gives 2 and an empty string gives
        /// 0.
        /// </summary>
        private int getCalPairCount(string calData)
        {
            int nLen;
            int nCalPairCount = 0;

            for (nLen = 0; nLen < calData.Length; nLen++)
            {
                if (calData[nLen] == ',')
                    nCalPairCount++;
            }

            return nCalPairCount;
        }

        /// <summary>
        /// Shows a message and returns false at the first driver file, checked in order, that the
        /// chosen external type needs but the \Windows folder lacks. Internal touch and type 2 need
        /// no files and always pass.
        /// </summary>
        private bool checkAndShowDllNotExist()
        {
            if (checkBox_UseUSB_Touch.Checked)
            {
                if (radioButton_RS232C_Touch.Checked)
                {
                    if (!File.Exists("\\Windows\\TouchKit.dll"))
                    {
                        MessageBox.Show("RS232C External Touch dll file does not exist. filename = \\Windows\\TouchKit.dll");
                        return false;
                    }
                    
                    if (!File.Exists("\\Windows\\Touchs.dll"))
                    {
                        MessageBox.Show("RS232C External Touch dll file does not exist. filename = \\Windows\\Touchs.dll");
                        return false;
                    }
                }
                else if (radioButton_RS232C_LOCAL.Checked)
                {
                }
                else
                {
                    if (radioButton_Mitsubishi_USB.Checked)
                    {
                        if (!File.Exists("\\Windows\\mitsubishi_tchcaldll.dll"))
                        {
                            MessageBox.Show("Mitsubishi USB Touch dll file does not exist. filename = \\Windows\\mitsubishi_tchcaldll.dll");
                            return false;
                        }

                        if (!File.Exists("\\Windows\\mitsubishi_mtouch_ser_hid.dll"))
                        {
                            MessageBox.Show("Mitsubishi USB Touch dll file does not exist. filename = \\Windows\\mitsubishi_mtouch_ser_hid.dll");
                            return false;
                        }
                    }
                    else if (radioButton_ILITEK_USB.Checked)
                    {
                        if (!File.Exists("\\Windows\\IliTekUsb.dll"))
                        {
                            MessageBox.Show("IliTek USB Touch dll file does not exist. filename = \\Windows\\IliTekUsb.dll");
                            return false;
                        }
                    }
                    else
                    {
                        if (!File.Exists("\\Windows\\UsbTouch.dll"))
                        {
                            MessageBox.Show("External USB Touch dll file does not exist. filename = \\Windows\\UsbTouch.dll");
                            return false;
                        }

                        if (!File.Exists("\\Windows\\Touchp.dll"))
                        {
                            MessageBox.Show("External USB Touch dll file does not exist. filename = \\Windows\\Touchp.dll");
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the TouchKit1 entry, with the port as Context and the Dll name, only for external
        /// type 1. In every other case the Dll value is deleted and Context is left as it was.
        /// </summary>
        private void saveSerialTouchDataToReg()
        {
            if(!checkBox_UseUSB_Touch.Checked || !radioButton_RS232C_Touch.Checked)
            {  // usb type
                RegistryTool.DeleteSubKeyValue(Registry.LocalMachine, "DRIVERS", "BuiltIn\\TouchKit1", "Dll");
            }
            else // serial type for compatibility
            {
                int nCom = Convert.ToInt32(numericUpDown_ComPort.Value);
          
                RegistryTool.SaveConfig(Registry.LocalMachine, "DRIVERS",
                    "BuiltIn\\TouchKit1", "Context", nCom);
                RegistryTool.SaveConfig(Registry.LocalMachine, "DRIVERS",
                    "BuiltIn\\TouchKit1", "Dll", "TouchKit.dll");
            }
        }

        /// <summary>
        /// Type 3 points the touch proxy at its own calibration DLL and applies that type's extra
        /// registry settings. Any other choice restores the standard DLL name and removes those
        /// settings, so leaving type 3 undoes it.
        /// </summary>
        private void saveMitsubishiUsbTouchDataToReg()
        {
            if (checkBox_UseUSB_Touch.Checked && radioButton_Mitsubishi_USB.Checked)
            {
                RegistryTool.SaveConfig(Registry.LocalMachine, "System",
                    "GWE\\TouchProxy", "tchcaldll", "mitsubishi_tchcaldll.dll");
                MitsubishiUsbClass.MitsubishiUsbRegSetting();
            }
            else
            {
                RegistryTool.SaveConfig(Registry.LocalMachine, "System",
                    "GWE\\TouchProxy", "tchcaldll", "tchcaldll.dll");
                MitsubishiUsbClass.MitsubishiUsbRegDeleteSetting();
            }

        }

        /// <summary>
        /// Maps the checked external button to the shared number, a later test overriding an
        /// earlier one. If neither the checkbox nor the type changed it returns true at once.
        /// Otherwise it checks driver files, writes DriverName and, for every type but 4, swaps
        /// calibration data with its backup. A false result stops the click handler before anything
        /// else is saved or reset.
        /// </summary>
        private bool getAndSaveUSBTouchData()
        {
            int nTouchType = 0;

            if (radioButton_RS232C_Touch.Checked)
                nTouchType = 1;
            if (radioButton_RS232C_LOCAL.Checked)
                nTouchType = 2;
            if (radioButton_Mitsubishi_USB.Checked)
                nTouchType = 3;
            if (radioButton_ILITEK_USB.Checked)
                nTouchType = 4;

            if (bExTouchDataOldValue == checkBox_UseUSB_Touch.Checked && nExTouchOldType == nTouchType)
            {
                if (nTouchType == 1
                    || nTouchType == 2)
                {
                    // Only the port can differ on this path; saveSerialTouchDataToReg then chooses
                    // what to write from the current selection.
                    if (nComPortOldNo != (int)numericUpDown_ComPort.Value)
                    {
                        saveSerialTouchDataToReg();
                    }
                }
                return true;
            }

            if(!checkAndShowDllNotExist())
                return false;

            // Internal touch, type 2 and type 3 all keep the proxy driver name; only types 0, 1
            // and 4 name their own driver.
            string strDriverName = "tchproxy.dll";

            if (checkBox_UseUSB_Touch.Checked)
            {
                if (radioButton_RS232C_Touch.Checked)
                    strDriverName = "Touchs.dll";
                else if (radioButton_RS232C_LOCAL.Checked)
                    strDriverName = "tchproxy.dll"; // nothing
                else
                {
                    if (radioButton_Mitsubishi_USB.Checked)
                        strDriverName = "tchproxy.dll"; //nothing
                    else if (radioButton_ILITEK_USB.Checked)
                        strDriverName = "IliTekUsb.dll";
                    else
                        strDriverName = "Touchp.dll";
                }
            }

            RegistryTool.SaveConfig(Registry.LocalMachine, "HARDWARE", 
                "DEVICEMAP\\TOUCH", "DriverName", strDriverName);

            if (radioButton_ILITEK_USB.Checked) // ILITEK USB touck driver dll, no calibration data
            {
                // Type 4 keeps the existing calibration values; the serial entry is cleared and
                // the type-3 settings reverted before its own settings are applied.
                saveSerialTouchDataToReg();
                saveMitsubishiUsbTouchDataToReg();
                IliTekUsbClass.IliTekUsbRegSetting();
                return true;
            }

            // CalibrationData and OldCalData are swapped: the backup becomes active and the active
            // data becomes the backup, so switching between internal and external touch brings
            // back each side's earlier calibration.
            string strCalData = RegistryTool.LoadConfig(Registry.LocalMachine, "HARDWARE",
                "DEVICEMAP\\TOUCH", "OldCalData", "");      // backup
            string strCalData2 = RegistryTool.LoadConfig(Registry.LocalMachine, "HARDWARE",
                "DEVICEMAP\\TOUCH", "CalibrationData", "");

            int nPairCount = (checkBox_UseUSB_Touch.Checked && !radioButton_RS232C_LOCAL.Checked) ? 4 : 5;   // external:4, internal:5
            int nCalCount = getCalPairCount(strCalData);

            // A backup with the wrong pair count is replaced by a built-in default, one for
            // internal type 2 and another for every other case. Example: switching to USB type
            // needs 4, and an empty backup counts 0, so the default is written.
            if(nPairCount != nCalCount)
            {
                if(radioButton_RS232C_LOCAL.Checked && checkBox_UseUSB_Touch.Checked)
                    strCalData = "1035,1061 475,473 1609,477 1603,1637 469,1642";
                else
                    strCalData = "2052,2019 867,3189 868,854 3223,840 3233,3184";
            }

            RegistryTool.SaveConfig(Registry.LocalMachine, "HARDWARE",
                "DEVICEMAP\\TOUCH", "CalibrationData", strCalData);
            // An empty active value is not copied, so an existing backup is kept.
            if (strCalData2 != "")
                RegistryTool.SaveConfig(Registry.LocalMachine, "HARDWARE",
                    "DEVICEMAP\\TOUCH", "OldCalData", strCalData2);

            saveSerialTouchDataToReg();
            saveMitsubishiUsbTouchDataToReg();

            return true;
        }

        /// <summary>
        /// Runs only for internal touch or type 2, returning false for any other external type. It
        /// also returns false without writing when nothing differs from the load snapshot. Type 2
        /// is stored as chip 2 together with its port and sensitivity, which is where Form1_Load
        /// reads them back.
        /// </summary>
        private bool getAndSaveChipTouchData()
        {
            if (checkBox_UseUSB_Touch.Checked && !radioButton_RS232C_LOCAL.Checked)
                return false;

            int nManual, nChip;

            if (radioButton_ManualSelection.Checked)
                nManual = 1;
            else
                nManual = 0;

            if (checkBox_UseUSB_Touch.Checked && radioButton_RS232C_LOCAL.Checked)
                nChip = 2;
            else if (radioButton_TI2007.Checked)
                nChip = 1;
            else
                nChip = 0;

            // Port and sensitivity are part of the comparison, so a type-2 setup where only the
            // sensitivity changed is still written.
            if (nTouchSelectionOld == nManual && nChipOldType == nChip && nComPortOldNo == (int)numericUpDown_ComPort.Value
                && nSensitivityOldVal == (int)numericUpDown_Sensitivity.Value)
                return false;

            RegistryTool.SaveConfig(Registry.CurrentUser, "GALVEFEN",
                "TOUCH", "ManualDetect", nManual);

            RegistryTool.SaveConfig(Registry.CurrentUser, "GALVEFEN",
                "TOUCH", "chipType", nChip);

            if (nChip == 2)
            {
                RegistryTool.SaveConfig(Registry.CurrentUser, "GALVEFEN",
                    "TOUCH", "ComPortNo", (int)numericUpDown_ComPort.Value);
                RegistryTool.SaveConfig(Registry.CurrentUser, "GALVEFEN",
                    "TOUCH", "MaxReadCount", (int)numericUpDown_Sensitivity.Value);
            }

            return true;
        }
		/// <summary>
		/// USB data is saved first because a missing driver file must stop before chip settings are
		/// written and the reset runs. The reset tool starts only if present, and the form closes
		/// either way.
		/// </summary>
		private void button_TouchSetAndReset_Click(object sender, EventArgs e)
		{
            if (!getAndSaveUSBTouchData())
                return;

            getAndSaveChipTouchData();

            string strPowerReset = "\\Tools\\PowerReset.exe";

            if (File.Exists(strPowerReset))
            {
                Process.Start(strPowerReset, "");
            }

            Close();
		}

		private void button_Close_Click(object sender, EventArgs e)
		{
			Close();
		}

        /// <summary>
        /// Compares each control with the load snapshot in turn and returns true at the first
        /// difference. The chip test counts the second chip button as 1 and the first as 0.
        /// Example: changing only the port from 6 to 3 passes every test until the port check,
        /// which returns true.
        /// </summary>
        private bool checkSettingChanged()
        {
            int nManual = radioButton_ManualSelection.Checked ? 1 : 0;

            if (nTouchSelectionOld != nManual)
                return true;

            nManual = radioButton_TI2007.Checked ? 1 : 0;

            if (nChipOldType != nManual)
                return true;

            if (radioButton_RS232C_Touch.Checked)
                nManual = 1;
            else if (radioButton_RS232C_LOCAL.Checked)
                nManual = 2;
            else if (radioButton_Mitsubishi_USB.Checked)
                nManual = 3;
            else if (radioButton_ILITEK_USB.Checked)
                nManual = 4;
            else
                nManual = 0;

            if (nExTouchOldType != nManual)
                return true;

            if (bExTouchDataOldValue != checkBox_UseUSB_Touch.Checked)
                return true;

            if (nComPortOldNo != (int)numericUpDown_ComPort.Value)
                return true;

            if (nSensitivityOldVal != (int)numericUpDown_Sensitivity.Value)
                return true;

            return false;
        }

        /// <summary>
        /// Always called with the inverse of the external-touch checkbox. True enables the
        /// detection and chip buttons and disables the external types; false does the reverse, then
        /// re-enables the chip buttons if manual selection is checked. The internal RS232C button
        /// is only enabled when bNew232InternalDriver is set.
        /// </summary>
        private void setChipTouchEnableDisable(bool flag)
        {
            radioButton_AutoSelection.Enabled = flag;
            radioButton_ManualSelection.Enabled = flag;
            radioButton_AK4183.Enabled = flag;
            radioButton_TI2007.Enabled = flag;

            radioButton_RS232C_Touch.Enabled = !flag;

            if(bNew232InternalDriver)
                radioButton_RS232C_LOCAL.Enabled = !flag;

            numericUpDown_ComPort.Enabled = (radioButton_RS232C_Touch.Checked || radioButton_RS232C_LOCAL.Checked) ? true : false;
            numericUpDown_Sensitivity.Enabled = (radioButton_RS232C_LOCAL.Checked) ? true : false;

            radioButton_USB_Touch.Enabled = !flag;

            radioButton_Mitsubishi_USB.Enabled = !flag;

            radioButton_ILITEK_USB.Enabled = !flag;

            if (!flag)
                setChipRadioButtonEnableDisable(radioButton_ManualSelection.Checked);
           
            // Final port state: a serial type must be both checked and enabled, so with flag true
            // the port control always ends disabled.
            numericUpDown_ComPort.Enabled = ((radioButton_RS232C_Touch.Checked && radioButton_RS232C_Touch.Enabled) || (radioButton_RS232C_LOCAL.Checked && radioButton_RS232C_LOCAL.Enabled)) ? true : false;
          
            // Refreshed last so the set button reflects the state after every enable change above.
            button_TouchSetAndReset.Enabled = checkSettingChanged();
        }

		/// <summary>
		/// The chip buttons are disabled first, then setChipTouchEnableDisable reapplies the state
		/// for the current checkbox.
		/// </summary>
		private void radioButton_AutoSelection_CheckedChanged(object sender, EventArgs e)
		{
            setChipRadioButtonEnableDisable(false);
            setChipTouchEnableDisable(!checkBox_UseUSB_Touch.Checked);
		}

		private void radioButton_ManualSelection_CheckedChanged(object sender, EventArgs e)
		{
            setChipRadioButtonEnableDisable(true);
            setChipTouchEnableDisable(!checkBox_UseUSB_Touch.Checked);
		}

		/// <summary>
		/// Switching radio buttons raises CheckedChanged on both the button being cleared and the
		/// one being checked, so this logic runs twice per switch, ending on the final state.
		/// </summary>
		private void radioButton_AK4183_CheckedChanged(object sender, EventArgs e)
		{
            setChipTouchEnableDisable(!checkBox_UseUSB_Touch.Checked);
		}

		private void radioButton_TI2007_CheckedChanged(object sender, EventArgs e)
		{
            setChipTouchEnableDisable(!checkBox_UseUSB_Touch.Checked);
		}

		private void radioButton_USB_Touch_CheckedChanged(object sender, EventArgs e)
		{
            setChipTouchEnableDisable(!checkBox_UseUSB_Touch.Checked);
		}

		private void radioButton_RS232C_Touch_CheckedChanged(object sender, EventArgs e)
		{
            setChipTouchEnableDisable(!checkBox_UseUSB_Touch.Checked);
		}

		private void radioButton_RS232C_LOCAL_CheckedChanged(object sender, EventArgs e)
		{
            setChipTouchEnableDisable(!checkBox_UseUSB_Touch.Checked);
		}

        /// <summary>
        /// Flipping the checkbox swaps which groups are enabled and rechecks the set button against
        /// the snapshot.
        /// </summary>
        private void checkBox_UseUSB_Touch_CheckStateChanged(object sender, EventArgs e)
		{
            setChipTouchEnableDisable(!checkBox_UseUSB_Touch.Checked);
		}

        /// <summary>
        /// A port change alone can make the set button usable, because checkSettingChanged compares
        /// the port.
        /// </summary>
        private void numericUpDown_ComPort_ValueChanged(object sender, EventArgs e)
        {
            setChipTouchEnableDisable(!checkBox_UseUSB_Touch.Checked);
        }

        private void radioButton_Mitsubishi_USB_CheckedChanged(object sender, EventArgs e)
        {
            setChipTouchEnableDisable(!checkBox_UseUSB_Touch.Checked);
        }

        private void radioButton_ILITEK_USB_CheckedChanged(object sender, EventArgs e)
        {
            setChipTouchEnableDisable(!checkBox_UseUSB_Touch.Checked);
        }

    }
}
