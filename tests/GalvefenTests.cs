/*
 * Tests of RegistryTool, RECT and IOControl. RegistryTool values are round-tripped through the
 * registry, and the tests check when the default comes back instead. IOControl is tested against a
 * driver whose values lie in a temporary file, named through the ADC1_REGISTERS environment
 * variable. The file holds lines of three hexadecimal fields, the last one being the value, as
 * "3c" read back as 0x3c shows. Each IOControl test writes the starting lines, opens the driver,
 * calls IOControl and then checks the lines or values that come back.
 */
using System;
using System.Drawing;
using System.IO;
using Galvefen;
using Galvefen.OldDefine;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The four-argument SaveConfig and LoadConfig reach the same values that DeleteSubKeyValue
    /// finds under Registry.CurrentUser, so that is the hive they use.
    /// </summary>
    public class RegistryToolTests
    {
        [Fact]
        public void LoadGivesTheStoredValueOrElseTheDefault()
        {
            using (new RegistryBackup())
            {
                RegistryTool.SaveConfig("GalvefenTests", "Values", "text", "stored");
                // The LoadConfig overload, and with it the result type, is chosen by the type of
                // the default passed in.
                RegistryTool.SaveConfig("GalvefenTests", "Values", "number", 597);
                RegistryTool.SaveConfig("GalvefenTests", "Values", "flag", true);
                RegistryTool.SaveConfig("GalvefenTests", "Values", "bytes", new byte[] { 1, 2 });
                Assert.Equal("stored", RegistryTool.LoadConfig("GalvefenTests", "Values", "text", "default"));
                Assert.Equal(597, RegistryTool.LoadConfig("GalvefenTests", "Values", "number", 5));
                Assert.True(RegistryTool.LoadConfig("GalvefenTests", "Values", "flag", false));
                Assert.Equal(new byte[] { 1, 2 }, RegistryTool.LoadConfig("GalvefenTests", "Values", "bytes", new byte[0]));

                // The default comes back both for a missing value and for a missing subkey such as
                // "Other".
                Assert.Equal("default", RegistryTool.LoadConfig("GalvefenTests", "Values", "none", "default"));
                Assert.Equal(5, RegistryTool.LoadConfig("GalvefenTests", "Values", "none", 5));
                Assert.True(RegistryTool.LoadConfig("GalvefenTests", "Other", "none", true));
                Assert.Equal(new byte[] { 9 }, RegistryTool.LoadConfig("GalvefenTests", "Values", "none", new byte[] { 9 }));
            }
        }

        [Fact]
        public void StoredTextOfAnotherKindGivesZeroFalseOrTheDefaultBytes()
        {
            using (new RegistryBackup())
            {
                RegistryTool.SaveConfig("GalvefenTests", "Values", "text", "stored");
                // The default is used only when the value is missing: stored text that is no
                // number gives 0 rather than 5, and text that is no bool gives false rather than
                // true.
                Assert.Equal(0, RegistryTool.LoadConfig("GalvefenTests", "Values", "text", 5));
                Assert.False(RegistryTool.LoadConfig("GalvefenTests", "Values", "text", true));
                Assert.Equal(new byte[] { 9 }, RegistryTool.LoadConfig("GalvefenTests", "Values", "text", new byte[] { 9 }));
            }
        }

        [Fact]
        public void DeleteRemovesOnlyAStoredValue()
        {
            using (new RegistryBackup())
            {
                RegistryTool.SaveConfig("GalvefenTests", "Values", "text", "stored");
                RegistryTool.DeleteSubKeyValue(Registry.CurrentUser, "GalvefenTests", "Values", "text");
                // Deleting a value a second time, or in a subkey that does not exist, must not
                // throw.
                RegistryTool.DeleteSubKeyValue(Registry.CurrentUser, "GalvefenTests", "Values", "text");
                RegistryTool.DeleteSubKeyValue(Registry.CurrentUser, "GalvefenTests", "Other", "text");
                Assert.Equal("default", RegistryTool.LoadConfig("GalvefenTests", "Values", "text", "default"));
            }
        }
    }

    public class RectTests
    {
        [Fact]
        public void SetCopiesTheEdges()
        {
            RECT rect = new RECT();
            rect.Set(new Rectangle(10, 20, 30, 40));
            // Rectangle(10, 20, 30, 40) gives right = 10 + 30 = 40 and bottom = 20 + 40 = 60.
            Assert.Equal(new[] { 10, 20, 40, 60 }, new[] { rect.left, rect.top, rect.right, rect.bottom });
        }
    }

    /// <summary>
    /// IOControl on the stand-in of the board's ADC1: driver, whose values lie in a file.
    /// </summary>
    public class IOControlTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own temporary file.
        /// </summary>
        readonly string registers = Path.GetTempFileName();

        public IOControlTests()
        {
            // This must be set before IOControl.Open so that the driver finds the file.
            Environment.SetEnvironmentVariable("ADC1_REGISTERS", registers);
        }

        public void Dispose()
        {
            // IOControl is static, so it is closed here to let the next test's Open start afresh.
            IOControl.Close();
            File.Delete(registers);
        }

        /// <summary>
        /// Returns the file as it stands after Open, so a test can also see the lines that Open
        /// itself wrote.
        /// </summary>
        string[] OpenWith(string values)
        {
            File.WriteAllText(registers, values);
            IOControl.Open();
            return File.ReadAllLines(registers);
        }

        [Fact]
        public void DigitalIO()
        {
            Assert.Contains("26e 0 ff", OpenWith("26f 1 3c\n"));
            uint value;
            Assert.Equal(1, IOControl.GetDio(1, out value));
            Assert.Equal(0x3cu, value);
            IOControl.SetDio(1, 3, 1);
            Assert.Contains("270 103 1", File.ReadAllLines(registers));
        }

        [Fact]
        public void AnalogInputReadsChannel3ForInput1()
        {
            // For input 1, the line whose middle field is 3 is read; the line with 2 must be
            // ignored.
            OpenWith("325 3 7ff\n325 2 1\n");
            uint value;
            Assert.Equal(1, IOControl.GetAi(1, out value));
            Assert.Equal(0x7ffu, value);
        }

        [Fact]
        public void AnalogOutputClampsAndSetsThePwmUpOnce()
        {
            // The value 5000 is clamped to 0xfff (4095). The 32c line is expected only on the
            // first SetAo after Open, so clearing the file shows that a second call does not write
            // it again.
            OpenWith("");
            IOControl.SetAo(1, 5000);
            string[] lines = File.ReadAllLines(registers);
            Assert.Contains("330 4 fff", lines);
            Assert.Contains("330 5 0", lines);
            Assert.Contains("32c 1 1", lines);
            File.WriteAllText(registers, "");
            IOControl.SetAo(1, 5000);
            Assert.DoesNotContain("32c 1 1", File.ReadAllLines(registers));
        }

        [Fact]
        public void PwmPositionOfAnOddChannelIsTheHighHalf()
        {
            // For the odd channel 3, GetPwmPstn returns the high half of 0x12345678, which is
            // 0x1234.
            OpenWith("32a 5 12345678\n");
            uint value;
            Assert.Equal(1, IOControl.GetPwmPstn(3, out value));
            Assert.Equal(0x1234u, value);
        }

        [Fact]
        public void PwmChannel2ReadsItsOwnBits()
        {
            // From these two stored words, each channel-2 getter picks its own field: enable trig
            // 1, clock divide 3, mode 0xf and inverse 1.
            OpenWith("32a 1 4\n32a 2 30040f00\n");
            uint value;
            Assert.Equal(1, IOControl.GetPwmEnableTrig(2, out value));
            Assert.Equal(1u, value);
            IOControl.GetPwmClockDivide(2, out value);
            Assert.Equal(3u, value);
            IOControl.GetPwmMode(2, out value);
            Assert.Equal(0xfu, value);
            IOControl.GetPwmInverse(2, out value);
            Assert.Equal(1u, value);
        }

        /// <summary>
        /// Revision is 15 less the stored value: 0xc is 12, so 15 - 12 = 3, and 0xf gives 0.
        /// </summary>
        [Theory]
        [InlineData("277 0 c\n", 3)]
        [InlineData("277 0 f\n", 0)]
        public void BoardRevisionIs15LessTheStoredValue(string values, int revision)
        {
            OpenWith(values);
            Assert.Equal(revision, IOControl.GetBoardRevisionNumber());
        }

        [Fact]
        public void CallsBeforeOpenGiveZero()
        {
            // The driver has not been opened here, so both a read and a write return 0.
            uint value;
            Assert.Equal(0, IOControl.GetDio(0, out value));
            Assert.Equal(0, IOControl.SetDioByte(0, 1));
        }
    }
}
