/*
 * Wraps a device driver handle in static methods that read and write analog inputs, digital I/O
 * ports and PWM channel registers through numbered control requests. Open creates the shared
 * driver object and sets the in/out status of both digital ports; every other call goes through
 * CommonRead or CommonWrite, which return 0 without sending anything while the driver is null. The
 * PWM getters read one packed 32-bit word and pick the requested channel's bit field out of it,
 * while the setters pass the channel and value straight through. SetAo drives an analog level
 * through a PWM position pair, configuring each of its two channels once per process on first use.
 */
namespace Galvefen
{
    public class IOControl
    {
        private const int IOCTL_GET_REVISION_NUMBER = 0x277;

        private const int IOCTL_GPIO_GET_IN_OUT_STATUS = 0x26d;
        private const int IOCTL_GPIO_GET_VALUE_DIO = 0x26f;
        private const int IOCTL_GPIO_SET_ENABLE = 0x26c;
        private const int IOCTL_GPIO_SET_IN_OUT_STATUS = 0x26e;
        private const int IOCTL_GPIO_SET_VALUE_DIO = 0x270;
        private const int IOCTL_GPIO_SET_VALUE_DIO_BYTE = 0x271;
        private const int IOCTL_PWM_GET_DATA_VALUE = 0x32a;
        private const int IOCTL_PWM_SET_CLOCK_DIVIDE_VAL = 0x32e;
        private const int IOCTL_PWM_SET_INVERSE_VAL = 0x32d;
        private const int IOCTL_PWM_SET_LOOP_VAL = 0x32f;
        private const int IOCTL_PWM_SET_MODE_VAL = 0x32c;
        private const int IOCTL_PWM_SET_OUT_REG_VAL = 0x331;
        private const int IOCTL_PWM_SET_PSTN_VAL = 0x330;
        private const int IOCTL_PWM_SET_START_STOP = 0x32b;
        private const int IOCTL_TSADC_CHANNEL = 0x325;

        /// <summary>
        /// One flag per analog output channel (0 and 1), set by InitAo and never cleared here, so
        /// Close followed by Open does not repeat the PWM setup.
        /// </summary>
        private static bool[] bInitAo = new bool[2];
        /// <summary>
        /// Shared by all methods; it is null until Open and again after Close, and CommonRead and
        /// CommonWrite check it before each request.
        /// </summary>
        private static DeviceDriverAccess driver = null;
        /// <summary>
        /// Channel numbers that the per-channel PWM getters use to select a bit field; numbers
        /// outside 0 to 3 fall to each getter's default case.
        /// </summary>
        private const int ENUM_PWM_A_CHANNEL = 0x00;
        private const int ENUM_PWM_B_CHANNEL = 0x01;
        private const int ENUM_PWM_C_CHANNEL = 0x02;
        private const int ENUM_PWM_D_CHANNEL = 0x03;

        /// <summary>
        /// Releases the driver and clears the reference, so a later Open builds a new one; returns
        /// 1 whether or not a driver was open.
        /// </summary>
        public static int Close()
        {
            if (driver == null)
            {
                return 1;
            }
            driver.Close();
            driver = null;
            return 1;
        }

        /// <summary>
        /// Sends one read request. The channel is packed little-endian into four input bytes, and
        /// the four returned bytes are reassembled the same way, so channel 0x103 goes out as 03 01
        /// 00 00 and bytes 34 12 00 00 come back as 0x1234. Returns 1 on success; otherwise returns
        /// 0 with retnVal set to 0.
        /// </summary>
        private static int CommonRead(int def_no, int channel, out uint retnVal)
        {
            if (driver == null)
            {
                retnVal = 0;
                return 0;
            }
            // The driver object turns the function number into the actual control code.
            int command = driver.CTL_CODE(def_no);
            byte[] inBuffer = new byte[4];
            byte[] outBuffer = new byte[4];
            int bytesReturned = 0;
            inBuffer[0] = (byte)(channel & 0xff);
            inBuffer[1] = (byte)((channel >> 8) & 0xff);
            inBuffer[2] = (byte)((channel >> 16) & 0xff);
            inBuffer[3] = (byte)((channel >> 24) & 0xff);
            if (driver.DeviceIoControl(command, inBuffer, outBuffer, ref bytesReturned) == 1)
            {
                retnVal = (uint)(outBuffer[0] | (outBuffer[1] << 8) | (outBuffer[2] << 16) | (outBuffer[3] << 24));
                return 1;
            }
            retnVal = 0;
            return 0;
        }

        /// <summary>
        /// Works like CommonRead, but the value to write travels little-endian in the second buffer
        /// and bytesReturned is not inspected; returns 1 only when the driver reports success.
        /// </summary>
        private static int CommonWrite(int def_no, int channel, uint writeVal)
        {
            if (driver == null)
            {
                return 0;
            }
            int command = driver.CTL_CODE(def_no);
            byte[] inBuffer = new byte[4];
            byte[] outBuffer = new byte[4];
            int bytesReturned = 0;
            inBuffer[0] = (byte)(channel & 0xff);
            inBuffer[1] = (byte)((channel >> 8) & 0xff);
            inBuffer[2] = (byte)((channel >> 16) & 0xff);
            inBuffer[3] = (byte)((channel >> 24) & 0xff);
            outBuffer[0] = (byte)(writeVal & 0xff);
            outBuffer[1] = (byte)((writeVal >> 8) & 0xff);
            outBuffer[2] = (byte)((writeVal >> 16) & 0xff);
            outBuffer[3] = (byte)((writeVal >> 24) & 0xff);
            if (driver.DeviceIoControl(command, inBuffer, outBuffer, ref bytesReturned) == 1)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Maps caller channel numbers to converter inputs (1 to 3, 2 to 4, 3 to 5, 9 to 9, and any
        /// other value, including 0, to input 2), then reads the raw 32-bit result.
        /// </summary>
        public static int GetAi(int channel, out uint retnVal)
        {
            int adcChannel;
            switch (channel)
            {
                case 1:
                    adcChannel = 3;
                    break;

                case 2:
                    adcChannel = 4;
                    break;

                case 3:
                    adcChannel = 5;
                    break;

                case 9:
                    adcChannel = 9;
                    break;

                default:
                    adcChannel = 2;
                    break;
            }
            return CommonRead(IOCTL_TSADC_CHANNEL, adcChannel, out retnVal);
        }

        /// <summary>
        /// Converts the raw register into a revision by subtracting it from 15, so raw 13 gives
        /// revision 2; a failed read or a raw value of 15 or more yields 0.
        /// </summary>
        public static int GetBoardRevisionNumber()
        {
            uint retnVal = 0xff;
            if (CommonRead(IOCTL_GET_REVISION_NUMBER, 0, out retnVal) != 1)
            {
                return 0;
            }
            if (retnVal >= 15)
            {
                return 0;
            }
            return 15 - (int)retnVal;
        }

        public static int GetDio(int channel, out uint retnVal)
        {
            return CommonRead(IOCTL_GPIO_GET_VALUE_DIO, channel, out retnVal);
        }

        public static int GetDioOutputEnable(int channel, out uint retnVal)
        {
            return CommonRead(IOCTL_GPIO_GET_IN_OUT_STATUS, channel, out retnVal);
        }

        /// <summary>
        /// Clock divider settings share the mode word, two bits per channel starting at bit 24, so
        /// A is bits 24–25 and D is bits 30–31. For example, readVal 0x4C000000 gives B = 3, C = 0
        /// and D = 1; channel A and any unlisted channel read bits 24–25.
        /// </summary>
        public static int GetPwmClockDivide(int channel, out uint retnVal)
        {
            retnVal = 0;
            uint readVal;
            if (CommonRead(IOCTL_PWM_GET_DATA_VALUE, (int)EnumPwm.ENUM_PwmMode, out readVal) != 1)
            {
                return 0;
            }
            switch (channel)
            {
                case ENUM_PWM_B_CHANNEL:
                    retnVal = (readVal & 0x0c000000) >> 26;
                    return 1;

                case ENUM_PWM_C_CHANNEL:
                    retnVal = (readVal & 0x30000000) >> 28;
                    return 1;

                case ENUM_PWM_D_CHANNEL:
                    retnVal = (readVal & 0xc0000000) >> 30;
                    return 1;
            }
            retnVal = (readVal & 0x03000000) >> 24;
            return 1;
        }

        /// <summary>
        /// The enable word holds one bit per channel, bit 0 for A through bit 3 for D; channel B
        /// and any unlisted channel both take the default case, which reads bit 1.
        /// </summary>
        public static int GetPwmEnableTrig(int channel, out uint retnVal)
        {
            retnVal = 0;
            uint readVal;
            if (CommonRead(IOCTL_PWM_GET_DATA_VALUE, (int)EnumPwm.ENUM_PwmEn, out readVal) != 1)
            {
                return 0;
            }
            switch (channel)
            {
                case ENUM_PWM_A_CHANNEL:
                    retnVal = readVal & 1;
                    return 1;

                case ENUM_PWM_C_CHANNEL:
                    retnVal = (readVal & 4) >> 2;
                    return 1;

                case ENUM_PWM_D_CHANNEL:
                    retnVal = (readVal & 8) >> 3;
                    return 1;
            }
            retnVal = (readVal & 2) >> 1;
            return 1;
        }

        /// <summary>
        /// Inverse flags also live in the mode word at bits 16–19, one per channel, with A and any
        /// unlisted channel reading bit 16.
        /// </summary>
        public static int GetPwmInverse(int channel, out uint retnVal)
        {
            retnVal = 0;
            uint readVal;
            if (CommonRead(IOCTL_PWM_GET_DATA_VALUE, (int)EnumPwm.ENUM_PwmMode, out readVal) != 1)
            {
                return 0;
            }
            switch (channel)
            {
                case ENUM_PWM_B_CHANNEL:
                    retnVal = (readVal & 0x20000) >> 17;
                    return 1;

                case ENUM_PWM_C_CHANNEL:
                    retnVal = (readVal & 0x40000) >> 18;
                    return 1;

                case ENUM_PWM_D_CHANNEL:
                    retnVal = (readVal & 0x80000) >> 19;
                    return 1;
            }
            retnVal = (readVal & 0x10000) >> 16;
            return 1;
        }

        /// <summary>
        /// Loop counts are four-bit fields in the loop word with A in the lowest nibble, so readVal
        /// 0x3210 gives A = 0, B = 1, C = 2 and D = 3.
        /// </summary>
        public static int GetPwmLoop(int channel, out uint retnVal)
        {
            retnVal = 0;
            uint readVal;
            if (CommonRead(IOCTL_PWM_GET_DATA_VALUE, (int)EnumPwm.ENUM_PwmLoop, out readVal) != 1)
            {
                return 0;
            }
            switch (channel)
            {
                case ENUM_PWM_B_CHANNEL:
                    retnVal = (readVal & 0xf0) >> 4;
                    return 1;

                case ENUM_PWM_C_CHANNEL:
                    retnVal = (readVal & 0xf00) >> 8;
                    return 1;

                case ENUM_PWM_D_CHANNEL:
                    retnVal = (readVal & 0xf000) >> 12;
                    return 1;
            }
            retnVal = readVal & 0xf;
            return 1;
        }

        /// <summary>
        /// Uses the same nibble layout as GetPwmLoop but on the mode word, whose higher bits also
        /// hold the inverse flags and clock divider; these masks keep the fields apart.
        /// </summary>
        public static int GetPwmMode(int channel, out uint retnVal)
        {
            retnVal = 0;
            uint readVal;
            if (CommonRead(IOCTL_PWM_GET_DATA_VALUE, (int)EnumPwm.ENUM_PwmMode, out readVal) != 1)
            {
                return 0;
            }
            switch (channel)
            {
                case ENUM_PWM_B_CHANNEL:
                    retnVal = (readVal & 0xf0) >> 4;
                    return 1;

                case ENUM_PWM_C_CHANNEL:
                    retnVal = (readVal & 0xf00) >> 8;
                    return 1;

                case ENUM_PWM_D_CHANNEL:
                    retnVal = (readVal & 0xf000) >> 12;
                    return 1;
            }
            retnVal = readVal & 0xf;
            return 1;
        }

        /// <summary>
        /// Selects one output register item by channel number: 1–3 map to A2–A4, 4–7 to B1–B4 and
        /// 12–15 to D1–D4, while anything else, including 0 and 8–11, maps to A1. The whole 32-bit
        /// item is returned.
        /// </summary>
        public static int GetPwmOutReg(int channel, out uint retnVal)
        {
            retnVal = 0;
            EnumPwm dataItem;
            switch (channel)
            {
                case 1:
                    dataItem = EnumPwm.ENUM_PwmOutRegA2;
                    break;

                case 2:
                    dataItem = EnumPwm.ENUM_PwmOutRegA3;
                    break;

                case 3:
                    dataItem = EnumPwm.ENUM_PwmOutRegA4;
                    break;

                case 4:
                    dataItem = EnumPwm.ENUM_PwmOutRegB1;
                    break;

                case 5:
                    dataItem = EnumPwm.ENUM_PwmOutRegB2;
                    break;

                case 6:
                    dataItem = EnumPwm.ENUM_PwmOutRegB3;
                    break;

                case 7:
                    dataItem = EnumPwm.ENUM_PwmOutRegB4;
                    break;

                case 12:
                    dataItem = EnumPwm.ENUM_PwmOutRegD1;
                    break;

                case 13:
                    dataItem = EnumPwm.ENUM_PwmOutRegD2;
                    break;

                case 14:
                    dataItem = EnumPwm.ENUM_PwmOutRegD3;
                    break;

                case 15:
                    dataItem = EnumPwm.ENUM_PwmOutRegD4;
                    break;

                default:
                    dataItem = EnumPwm.ENUM_PwmOutRegA1;
                    break;
            }
            if (CommonRead(IOCTL_PWM_GET_DATA_VALUE, (int)dataItem, out retnVal) == 1)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Each position item packs two 16-bit positions, so channels come in pairs: 2–3, 4–5, 6–7,
        /// 12–13 and 14–15 each share an item, and 0, 1 and every other value use the A 1-2 item.
        /// </summary>
        public static int GetPwmPstn(int channel, out uint retnVal)
        {
            retnVal = 0;
            EnumPwm dataItem;
            switch (channel)
            {
                case 2:
                case 3:
                    dataItem = EnumPwm.ENUM_PwmAPstn34;
                    break;

                case 4:
                case 5:
                    dataItem = EnumPwm.ENUM_PwmBPstn12;
                    break;

                case 6:
                case 7:
                    dataItem = EnumPwm.ENUM_PwmBPstn34;
                    break;

                case 12:
                case 13:
                    dataItem = EnumPwm.ENUM_PwmDPstn12;
                    break;

                case 14:
                case 15:
                    dataItem = EnumPwm.ENUM_PwmDPstn34;
                    break;

                default:
                    dataItem = EnumPwm.ENUM_PwmAPstn12;
                    break;
            }
            uint readVal;
            if (CommonRead(IOCTL_PWM_GET_DATA_VALUE, (int)dataItem, out readVal) != 1)
            {
                return 0;
            }
            // Odd channels in this list read the upper half and all others the lower half, so
            // readVal 0x0BFF0400 gives 0x0400 for channel 0 and 0x0BFF for channel 1.
            switch (channel)
            {
                case 1:
                case 3:
                case 5:
                case 7:
                case 13:
                case 15:
                    retnVal = (readVal & 0xffff0000) >> 16;
                    return 1;
            }
            retnVal = readVal & 0xffff;
            return 1;
        }

        /// <summary>
        /// Status bits use the same layout as the enable word: bit 0 for A, bit 2 for C, bit 3 for
        /// D, and bit 1 for B or any unlisted channel.
        /// </summary>
        public static int GetPwmStatus(int channel, out uint retnVal)
        {
            retnVal = 0;
            uint readVal;
            if (CommonRead(IOCTL_PWM_GET_DATA_VALUE, (int)EnumPwm.ENUM_PwmSt, out readVal) != 1)
            {
                return 0;
            }
            switch (channel)
            {
                case ENUM_PWM_A_CHANNEL:
                    retnVal = readVal & 1;
                    return 1;

                case ENUM_PWM_C_CHANNEL:
                    retnVal = (readVal & 4) >> 2;
                    return 1;

                case ENUM_PWM_D_CHANNEL:
                    retnVal = (readVal & 8) >> 3;
                    return 1;
            }
            retnVal = (readVal & 2) >> 1;
            return 1;
        }

        /// <summary>
        /// Returns at once if already open, so the port setup below runs only on the first Open
        /// after start or after Close. The driver's own Open result is not checked, and 1 is always
        /// returned.
        /// </summary>
        public static int Open()
        {
            if (driver != null)
            {
                return 1;
            }
            driver = new DeviceDriverAccess();
            driver.Open("ADC1:");
            // These writes must follow the assignment above, because CommonWrite sends nothing
            // while the driver is null; port 0 gets all eight status bits set and port 1 gets
            // none.
            SetDioOutputEnable(0, 0xff);
            SetDioOutputEnable(1, 0);
            return 1;
        }

        /// <summary>
        /// Runs the PWM setup (mode 1, clock divide 0, no inverse, enable 1) once per analog
        /// channel and ignores channels outside 0–1. The flag is set without checking the write
        /// results.
        /// </summary>
        private static void InitAo(int channel)
        {
            if (channel >= 0 && channel <= 1 && !bInitAo[channel])
            {
                SetPwmMode(channel, 1);
                SetPwmClockDivide(channel, 0);
                SetPwmInverse(channel, 0);
                SetPwmEnableTrig(channel, 1);
                bInitAo[channel] = true;
            }
        }

        /// <summary>
        /// Clamps the level to 12 bits and writes it and its complement to a position pair. A value
        /// of 0x400 on channel 0 sets position 0 to 0x400 and position 1 to 0xBFF, and 0x2000 is
        /// clamped to 0xFFF, giving 0xFFF and 0. Channel 0 uses positions 0–1 and channel 1 uses
        /// 4–5; other channels write nothing, and 1 is returned regardless.
        /// </summary>
        public static int SetAo(int channel, uint outVal)
        {
            InitAo(channel);
            if (outVal > 0xfff)
            {
                outVal = 0xfff;
            }
            if (channel == 0)
            {
                SetPwmPstn(0, outVal);
                SetPwmPstn(1, 0xfff - outVal);
            }
            else if (channel == 1)
            {
                SetPwmPstn(4, outVal);
                SetPwmPstn(5, 0xfff - outVal);
            }
            return 1;
        }

        /// <summary>
        /// Port 1 bits are addressed as 0x100 plus the bit position, so channel 1 bit 3 becomes
        /// 0x103; any other channel passes bitPos unchanged.
        /// </summary>
        public static int SetDio(int channel, int bitPos, uint writeVal)
        {
            int dioBit = (channel == 1) ? (0x100 + bitPos) : bitPos;
            return CommonWrite(IOCTL_GPIO_SET_VALUE_DIO, dioBit, writeVal);
        }

        /// <summary>
        /// Any channel other than 1 writes to port 0.
        /// </summary>
        public static int SetDioByte(int channel, uint writeVal)
        {
            int port = (channel == 1) ? 1 : 0;
            return CommonWrite(IOCTL_GPIO_SET_VALUE_DIO_BYTE, port, writeVal);
        }

        public static int SetDioOutputEnable(int channel, uint writeVal)
        {
            return CommonWrite(IOCTL_GPIO_SET_IN_OUT_STATUS, channel, writeVal);
        }

        /// <summary>
        /// The PWM setters pass channel and value straight to the driver without a range check; the
        /// matching getters read these settings back from packed words.
        /// </summary>
        public static int SetPwmClockDivide(int channel, uint outVal)
        {
            return CommonWrite(IOCTL_PWM_SET_CLOCK_DIVIDE_VAL, channel, outVal);
        }

        public static int SetPwmEnableTrig(int channel, uint outVal)
        {
            return CommonWrite(IOCTL_PWM_SET_START_STOP, channel, outVal);
        }

        public static int SetPwmInverse(int channel, uint outVal)
        {
            return CommonWrite(IOCTL_PWM_SET_INVERSE_VAL, channel, outVal);
        }

        public static int SetPwmLoop(int channel, uint outVal)
        {
            return CommonWrite(IOCTL_PWM_SET_LOOP_VAL, channel, outVal);
        }

        public static int SetPwmMode(int channel, uint outVal)
        {
            return CommonWrite(IOCTL_PWM_SET_MODE_VAL, channel, outVal);
        }

        public static int SetPwmOutReg(int channel, uint outVal)
        {
            return CommonWrite(IOCTL_PWM_SET_OUT_REG_VAL, channel, outVal);
        }

        public static int SetPwmPstn(int channel, uint outVal)
        {
            return CommonWrite(IOCTL_PWM_SET_PSTN_VAL, channel, outVal);
        }

        /// <summary>
        /// Item numbers passed as the channel argument of the PWM data read to choose which packed
        /// word comes back.
        /// </summary>
        private enum EnumPwm
        {
            ENUM_PwmAPstn12 = 4,
            ENUM_PwmAPstn34 = 5,
            ENUM_PwmBPstn12 = 6,
            ENUM_PwmBPstn34 = 7,
            ENUM_PwmCPstn12 = 8,
            ENUM_PwmCPstn34 = 9,
            ENUM_PwmDPstn12 = 10,
            ENUM_PwmDPstn34 = 11,
            ENUM_PwmEn = 1,
            ENUM_PwmLoop = 3,
            ENUM_PwmMode = 2,
            ENUM_PwmOutRegA1 = 12,
            ENUM_PwmOutRegA2 = 13,
            ENUM_PwmOutRegA3 = 14,
            ENUM_PwmOutRegA4 = 15,
            ENUM_PwmOutRegB1 = 16,
            ENUM_PwmOutRegB2 = 17,
            ENUM_PwmOutRegB3 = 18,
            ENUM_PwmOutRegB4 = 19,
            ENUM_PwmOutRegC1 = 20,
            ENUM_PwmOutRegC2 = 21,
            ENUM_PwmOutRegC3 = 22,
            ENUM_PwmOutRegC4 = 23,
            ENUM_PwmOutRegD1 = 24,
            ENUM_PwmOutRegD2 = 25,
            ENUM_PwmOutRegD3 = 26,
            ENUM_PwmOutRegD4 = 27,
            ENUM_PwmSt = 0,
        }
    }
}
