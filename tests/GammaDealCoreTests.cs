/*
 * Checks the GammaDealCore table builders and helpers, working out each expected entry by hand
 * from the gamma curve rather than taking it from the library. Most tests build a board with
 * Board, call one GenerateGammaTable overload, and read the result either as an int array or, for
 * byte tables, as 16-bit little-endian words through Word. Several tests also check side effects
 * on the board, such as which colour tables get overwritten and which flags change. The LS9960
 * test reads a log file under the application start path, so it prepares that folder before
 * generating.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Nova.LCT.GigabitSystem.Common;
using Xunit;

namespace GammaCoreProcess.Tests
{
    /// <summary>
    /// Expected values are worked out from the curve's definition: with gamma 2.0 and an 8-bit
    /// source, entry i of a 16-bit table is floor(65535 * i^2 / 255^2), so entry 128 is 16512.
    /// </summary>
    public class GammaDealCoreTests
    {
        /// <summary>
        /// Reads entry i of a byte table of little-endian 16-bit words, with the low byte at 2i and
        /// the high byte at 2i+1. For a 512-byte table, i runs from 0 to 255. Bytes 0x80 and 0x40
        /// give 0x4080, which is 16512.
        /// </summary>
        private static int Word(byte[] table, int i)
        {
            return table[2 * i] | (table[2 * i + 1] << 8);
        }

        /// <summary>
        /// GammaValue is in tenths, so 20 is gamma 2.0; ChangeGammaTo1(10) below yields the
        /// straight line of gamma 1.0. The default Chip_Common takes the ordinary computed curve.
        /// </summary>
        private static ScanBoardProperty Board(ChipType chip = ChipType.Chip_Common)
        {
            ScanBoardProperty board = new ScanBoardProperty { GammaValue = 20 };
            board.StandardLedModuleProp.DriverChipType = chip;
            return board;
        }

        [Fact]
        public void GenerateGammaTable_OrdinaryChip_FillsTheBoardsThreeTables()
        {
            ScanBoardProperty board = Board();

            byte[] table = GammaDealCore.GenerateGammaTable(board);

            // 512 bytes hold 256 two-byte entries, one for each 8-bit grey level, and the curve
            // runs from 0 to 65535.
            Assert.Equal(512, table.Length);
            Assert.Equal(0, Word(table, 0));
            Assert.Equal(16512, Word(table, 128));
            Assert.Equal(65535, Word(table, 255));
            // The same contents land in all three colour tables. Assert.Equal compares the arrays
            // element by element, so it does not show whether they share one array.
            Assert.Equal(table, board.RedGammaTable);
            Assert.Equal(table, board.GreenGammaTable);
            Assert.Equal(table, board.BlueGammaTable);
        }

        [Fact]
        public void GenerateGammaTable_LS9960_UsesItsOwnMaxStartAndStepAndWritesTheLog()
        {
            // The library writes to the Log folder under the host program's start path.
            string logFile = Path.Combine(Application.StartupPath, "Log", "LSGammaTable.txt");
            // The folder is created if it is absent, and any earlier log is removed so that the
            // line count below comes only from this call; File.Delete does nothing when the file
            // is not there.
            Directory.CreateDirectory(Path.GetDirectoryName(logFile));
            File.Delete(logFile);
            ScanBoardProperty board = Board(ChipType.Chip_LS9960);
            // The max of 4000, start grey of 10 and step of 2 replace the ordinary 0 to 65535
            // range.
            board.LS9960Data.MaxGamaValue = 4000;
            board.LS9960Data.MinGamaValue = 10;
            board.LS9960Data.GammaStepupLength = 2;

            byte[] table = GammaDealCore.GenerateGammaTable(board);

            // Entry 1 starts at the start grey, entry 2 is one step above it, entry 128 follows
            // 10 + 3990 * 128^2 / 255^2, the last is the max.
            Assert.Equal(new[] { 0, 10, 12 }, new[] { Word(table, 0), Word(table, 1), Word(table, 2) });
            // 3990 * 16384 / 65025 is 1005.3, floored to 1005, and adding the start of 10 gives
            // 1015.
            Assert.Equal(1015, Word(table, 128));
            Assert.Equal(4000, Word(table, 255));
            // The curve alone floors entries 1 to 3 all to 10, so a strict rise at every step can
            // only hold if the table steps past the curve at the bottom, as entry 2 = 12 shows.
            for (int i = 1; i < 256; i++)
            {
                Assert.True(Word(table, i) > Word(table, i - 1));
            }
            // The log holds one decimal line per entry, in table order.
            string[] logLines = File.ReadAllLines(logFile);
            Assert.Equal(256, logLines.Length);
            Assert.Equal(new[] { "0", "10", "12" }, new[] { logLines[0], logLines[1], logLines[2] });
        }

        [Fact]
        public void GenerateGammaTable_AutoGammaChip_TakesTheChipsOwnTable()
        {
            ScanBoardProperty board = Board(ChipType.Chip_AutoGamma);
            // The cast wraps modulo 256, so i = 40 gives 280 - 256 = 24.
            for (int i = 0; i < 512; i++)
            {
                board.RedGammaTable[i] = (byte)(i * 7);
            }
            // Clone keeps the expected bytes apart from the board's own array, which the call may
            // write into.
            byte[] own = (byte[])board.RedGammaTable.Clone();

            byte[] table = GammaDealCore.GenerateGammaTable(board);

            // For this chip the red table is used as it is, not computed, and is copied to green
            // and blue.
            Assert.Equal(own, table);
            Assert.Equal(own, board.GreenGammaTable);
            Assert.Equal(own, board.BlueGammaTable);
        }

        [Fact]
        public void GenerateGammaTable_XbitForm_TakesSourceDepthGradeAndLumratio()
        {
            ScanBoardProperty board = Board();

            // 10-bit source, grade 6 (coefficient 1) makes the curve a line, lumratio halves the max.
            Assert.True(GammaDealCore.GenerateGammaTable(out int[] table, false, board, 20, 10, 6, 0.5));

            // A 10-bit source gives 1024 entries. A linear curve topped at 32767 puts entry 512 at
            // 16776704 / 1023, which is 16399 in integer division.
            Assert.Equal(1024, table.Length);
            Assert.Equal(0, table[0]);
            Assert.Equal(32767 * 512 / 1023, table[512]);
            Assert.Equal(32767, table[1023]);
            // Passing false as the first argument leaves the 22-bit flag off; the output-depth
            // theory below shows that true sets it.
            Assert.False(board.Enable22BitModel);
        }

        [Fact]
        public void GenerateGammaTable_PassthroughForms_GiveTheCurveOfTheirGamma()
        {
            ScanBoardProperty board = Board();
            int[] table;

            // Each of these overloads is expected to follow the board's gamma 2.0, so entry 128 is
            // floor(65535 * 16384 / 65025) = 16512.
            Assert.True(GammaDealCore.GenerateGammaTable(out table, board, 8));
            Assert.Equal(16512, table[128]);
            // The float gamma is cut to a whole byte: 20.9 gives 2.0.
            Assert.True(GammaDealCore.GenerateGammaTable(out table, board, 8, 20.9f));
            Assert.Equal(16512, table[128]);
            Assert.True(GammaDealCore.GenerateGammaTable(out table, board));
            Assert.Equal(16512, table[128]);
            // Gamma value 10 is 1.0, a straight line where entry i is 65535 * i / 255 = 257 * i.
            Assert.True(GammaDealCore.GetGammaTableForNCP(10, out table, board));
            Assert.Equal(257 * 128, table[128]);
        }

        [Fact]
        public void GenerateGammaTable_EndpointSelfCorrection_InvertsWithinThePanelDepthWhenLow()
        {
            ScanBoardProperty board = Board();
            board.GrayDepth = 14;

            // The bool picks the low form, which is inverted within 14 bits: 16383 * 16384 / 65025
            // floors to 4127, and 16383 - 4127 = 12256. The high form keeps 16 bits cut to
            // multiples of 4, so 65535 becomes 65532 and 16512 stays.
            Assert.True(GammaDealCore.GenerateGammaTable(out int[] low, board, true));
            Assert.True(GammaDealCore.GenerateGammaTable(out int[] high, board, false));

            // Low: 14-bit output, 16383 - floor(16383 * 128^2 / 255^2).
            Assert.Equal(new[] { 16383, 12256, 0 }, new[] { low[0], low[128], low[255] });
            // High: 16-bit output cut to the 14-bit panel's steps of 4.
            Assert.Equal(new[] { 0, 16512, 65532 }, new[] { high[0], high[128], high[255] });
        }

        [Fact]
        public void ChangeGammaTo1_SetsTheGammaAndRemakesOnlyTheRedTable()
        {
            ScanBoardProperty board = Board();

            Assert.True(GammaDealCore.ChangeGammaTo1(10, out byte[] table, ref board));

            Assert.Equal(10, board.GammaValue);
            Assert.Equal(257 * 128, Word(table, 128));
            Assert.Equal(table, board.RedGammaTable);
            // Green keeps the all-zero table of a new board, which shows that only red is
            // rewritten.
            Assert.Equal(new byte[512], board.GreenGammaTable);
        }

        /// <summary>The PQ curve of SMPTE ST 2084, from a code between 0 and 1 to nits.</summary>
        private static double Pq(double code)
        {
            // Raises the code to the power 1/m2, then takes max(e - c1, 0) / (c2 - c3 * e) to the
            // power 1/m1 and scales the result to 10000 nits. Code 0 gives 0. Code 1 gives (1 -
            // c1) / (c2 - c3) = 1, which is 10000 nits.
            double e = Math.Pow(code, 4096.0 / (2523 * 128));
            double c1 = 3424.0 / 4096, c2 = 2413.0 / 128, c3 = 2392.0 / 128;
            return 10000 * Math.Pow(Math.Max(e - c1, 0) / (c2 - c3 * e), 16384.0 / 2610);
        }

        [Theory]
        [InlineData(0, 512)]
        [InlineData(1, 512)]
        [InlineData(2, 512)]
        [InlineData(2, 800)]
        public void GenerateHDRGammaTable_MapsThePqCurveToThePeakByMode(byte mode, int entry)
        {
            // Peak 1000 nits, max_cll 2000; mode 2's knee is 1000 * 12 / (12 + 8) = 600 nits.
            Assert.True(GammaDealCore.GenerateHDRGammaTable_Core(mode, 1000, 8, 12, 16, 2000, out int[] table));

            // Entry / 1023 is the 10-bit input as a fraction. Entry 800 is used for mode 2 because
            // it lands above the 600-nit knee.
            double nits = Pq(entry / 1023.0);
            // Expected shown nits per mode: mode 0 passes them through and mode 1 halves them.
            // Mode 2 keeps values up to the knee and squeezes the 1400 nits from 600 up to max_cll
            // 2000 into the 400 nits up to the peak.
            double shown = mode == 0 ? nits : mode == 1 ? nits / 2 : nits <= 600 ? nits : 600 + (nits - 600) * 400 / 1400;
            // Clips at the 1000-nit peak, applies the 1/2.8 output power, and rounds to a 10-bit
            // code.
            double code = Math.Round(Math.Pow(Math.Min(shown, 1000) / 1000, 1 / 2.8) * 1023);
            Assert.Equal(1024, table.Length);
            Assert.Equal(0, table[0]);
            // The 10-bit code is scaled to the 18-bit range 0..262143 and rounded, so code 1023
            // gives exactly 262143.
            Assert.Equal((int)Math.Round(code * 262143 / 1023), table[entry]);
            Assert.Equal(262143, table[1023]);
        }

        [Theory]
        [InlineData(12, 10, 280)]
        [InlineData(10, 8, 280)]
        [InlineData(10, 10, 100)]
        [InlineData(10, 10, 320)]
        public void GenerateHDRGammaTable_RefusesDepthsAndGammaOutsideItsRanges(byte inBits, byte outBits, ushort gammaRate)
        {
            // Each row moves one of input depth, output depth or gamma rate away from 10, 10 and
            // 280, and each such change must make the call return false.
            Assert.False(GammaDealCore.GenerateHDRGammaTable_Core(0, 1000, 8, 12, 16, 2000, out int[] table, inBits, outBits, gammaRate));
        }

        [Theory]
        [InlineData(true, true, false, true, false, ChipType.Chip_Common, true)]
        [InlineData(false, true, true, true, true, ChipType.Chip_Common, false)]
        [InlineData(false, false, true, true, true, ChipType.Chip_Common, true)]
        [InlineData(false, false, false, false, false, ChipType.Chip_Common, true)]
        [InlineData(false, false, false, false, true, ChipType.Chip_LowEffective, false)]
        [InlineData(false, false, false, true, true, ChipType.Chip_LowEffective, true)]
        [InlineData(true, false, false, true, true, ChipType.Chip_Common, false)]
        public void GenerateGammaTable_PicksHighOrLowEffective(bool isLow, bool isLowEnable, bool setLowEffect,
            bool supportIC, bool highIC, ChipType chip, bool expectLow)
        {
            ScanBoardProperty board = Board(chip);
            board.IsSetLowEffectGamma = setLowEffect;
            board.IsSupportIC = supportIC;
            board.IsHighIC = highIC;

            byte[] table = GammaDealCore.GenerateGammaTable(board, isLow, isLowEnable);

            // Entry 0 tells the two forms apart, 65535 for the inverted low form and 0 for the
            // high one. With isLowEnable set, the caller's isLow decides (rows 1 and 2); otherwise
            // the board's flags and chip decide, as the remaining rows pin down.
            Assert.Equal(expectLow ? 65535 : 0, Word(table, 0));
        }

        [Theory]
        [InlineData(-1, 65535 * 128 / 255)]
        [InlineData(0, 16512)]
        public void GenerateGammaTable_CallersGradeReplacesTheBoards(int lowGraySet, int expected)
        {
            ScanBoardProperty board = Board();
            // Board grade 6 makes the curve linear. A caller's -1 keeps it, giving 257 * 128 =
            // 32896, while 0 replaces it and gives the gamma 2.0 value 16512.
            board.LowGrayXbitClose = 6;

            Assert.True(GammaDealCore.GenerateGammaTable(out int[] table, false, board, 20, 8, lowGraySet));

            Assert.Equal(expected, table[128]);
        }

        [Theory]
        [InlineData(false, DistrubutedModel.DistrubutedTwo, 65535)]
        [InlineData(true, DistrubutedModel.DistrubutedTwo, (1 << 20) - 1)]
        [InlineData(false, DistrubutedModel.Single, (1 << 24) - 256)]
        public void GenerateGammaTable_OutputDepthFollows22BitAndDistribution(bool xbit, DistrubutedModel model, int last)
        {
            ScanBoardProperty board = Board();
            // The top entry shows the output depth. With 22-bit asked for, GammaDepth 20 gives
            // 2^20 - 1. Without it the top is 65535, and under Single distribution it is 65535 *
            // 256 = 2^24 - 256.
            board.GammaDepth = 20;

            Assert.True(GammaDealCore.GenerateGammaTable(out int[] table, xbit, board, 20, 8, 0, 1, model));

            Assert.Equal(last, table[255]);
            // The board's 22-bit flag follows the first argument.
            Assert.Equal(xbit, board.Enable22BitModel);
        }

        [Theory]
        [InlineData(true, 4000)]
        [InlineData(false, 1000)]
        public void GenerateGammaTable_18BitModeRaisesThePanelDepthAndScalesTheMax(bool enable18Bit, int last)
        {
            ScanBoardProperty board = Board();
            // With V2 support and 18-bit mode on, the 14-bit depth rises by two and the max of
            // 1000 is scaled by 2^2 to 4000. With the mode off, the max stays 1000.
            board.GrayDepth = 14;
            board.MaxGammaValue = 1000;
            board.IsSupport18BitGammaV2 = true;
            board.Enable18BitModel = enable18Bit;

            byte[] table = GammaDealCore.GenerateGammaTable(board);

            Assert.Equal(last, Word(table, 255));
        }

        [Fact]
        public void GenerateGammaTable_FailedGenerationLeavesTheBoardsTables()
        {
            ScanBoardProperty board = Board();
            // Gamma value 0 makes generation fail. The call returns null, and the board's tables
            // keep their earlier bytes.
            board.GammaValue = 0;
            board.RedGammaTable[3] = 7;

            Assert.Null(GammaDealCore.GenerateGammaTable(board));
            Assert.Equal(7, board.RedGammaTable[3]);
            Assert.Equal(new byte[512], board.GreenGammaTable);
        }

        [Theory]
        [InlineData(0, 11)]
        [InlineData(2047, 11)]
        [InlineData(2048, 12)]
        [InlineData(4095, 12)]
        [InlineData(4096, 13)]
        [InlineData(8191, 13)]
        [InlineData(8192, 14)]
        [InlineData(16383, 14)]
        [InlineData(16384, 15)]
        [InlineData(32767, 15)]
        [InlineData(32768, 16)]
        [InlineData(65536, 16)]
        [InlineData(65537, 12)]
        public void GrayScaleByGclkNumPerRef_PicksTheBandHoldingTheMaxValue(int maxGammaValue, byte grayDepth)
        {
            // The rows sit at band edges. Values 0..2047 give 11, and each band k from 12 to 15
            // holds 2^(k-1) to 2^k - 1. Values 32768..65536 give 16, and anything above 65536
            // gives 12.
            Assert.Equal(grayDepth, GammaDealCore.GetGrayScaleByGclkNumPerRef(maxGammaValue));
        }

        [Theory]
        [InlineData(true, false, true, 13, 15)]
        [InlineData(true, false, true, 14, 16)]
        [InlineData(true, false, true, 15, 16)]
        [InlineData(false, false, true, 13, 13)]
        [InlineData(true, true, true, 13, 13)]
        [InlineData(true, false, false, 13, 13)]
        public void TransforGrayDepth18Bit_RaisesByTwoCappedAt16OnlyIn18BitModeWithV2(bool supportV2, bool enable22Bit,
            bool enable18Bit, int grayDepth, int expected)
        {
            // The depth rises by two, capped at 16, only with V2 support, 22-bit off and 18-bit
            // on: 13 becomes 15, while 14 and 15 become 16. Clearing any one of these conditions
            // leaves the depth unchanged.
            ScanBoardProperty board = new ScanBoardProperty
            {
                IsSupport18BitGammaV2 = supportV2,
                Enable22BitModel = enable22Bit,
                Enable18BitModel = enable18Bit
            };

            Assert.Equal(expected, GammaDealCore.TransforGrayDepth18Bit(board, grayDepth));
        }

        [Fact]
        public void LowXbitParamValue_TakesTheOpenValueOnlyWithXbitOpen()
        {
            // With xbit open the first value is returned, otherwise the second.
            Assert.Equal(7, GammaDealCore.GetLowXbitParamValue(true, 7, 3));
            Assert.Equal(3, GammaDealCore.GetLowXbitParamValue(false, 7, 3));
        }
    }
}
