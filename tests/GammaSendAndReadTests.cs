/*
 * Sends gamma tables through GammaSend to a TestScreen whose server records every request and
 * keeps card memory that the tests read back, then reads them again through GammaReadFromScan.
 * WriteTables writes the table files for a mode; Files and Addrs give the matching names and card
 * addresses in the same order, and Layout and Ramp build the file contents. Send tests compare
 * each card's memory with the files and check the order and count of requests. Read tests compare
 * the returned tables with the values WriteTables reported, and the server's Alter hook rewrites
 * replies to drive failure paths.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nova.LCT.Common.Gamma;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.SupperDisplayConstruct;
using Nova.LCT.Message.Client;
using Nova.Message.Common;
using Xunit;
using AddressMap = LCT.DataManager.TGDataManager.AddressMappingScanner;

namespace GammaCoreProcess.Tests
{
    /// <summary>
    /// Sends through GammaSend to the stand-in server's cards and reads back through
    /// GammaReadFromScan. Addresses and registers are those the stand-in server's top comment gives.
    /// </summary>
    public class GammaSendAndReadTests
    {
        /// <summary>
        /// Red, green and blue table addresses on the sending card for HD12; Sender10BitAddrs holds
        /// the HD10 set in the same colour order.
        /// </summary>
        private static readonly uint[] Sender12BitAddrs = { 0x0E000000, 0x0E100000, 0x0E200000 };
        private static readonly uint[] Sender10BitAddrs = { 0x0E002000, 0x0E102000, 0x0E202000 };

        /// <summary>Values as little-endian words of wordBytes bytes, each written repeat times.</summary>
        private static byte[] Layout(int[] values, int wordBytes, int repeat)
        {
            byte[] data = new byte[values.Length * wordBytes * repeat];
            // Index i / repeat picks the source value, so with repeat 4 each value fills four
            // consecutive words.
            for (int i = 0; i < values.Length * repeat; i++)
            {
                for (int b = 0; b < wordBytes; b++)
                {
                    // Shifting and casting keep only byte b, low byte first, so 0x0123 in two-byte
                    // words becomes 0x23, 0x01. Bits beyond the word width are dropped.
                    data[i * wordBytes + b] = (byte)(values[i / repeat] >> (8 * b));
                }
            }
            return data;
        }

        private static int[] Ramp(int length, int step, int start)
        {
            // Ramp(4, 16, 1) gives 1, 17, 33, 49. The start is the colour index, so the red, green
            // and blue tables differ.
            return Enumerable.Range(0, length).Select(i => start + i * step).ToArray();
        }

        /// <summary>The caller's table files of a mode, base tables first, then the extended ones.</summary>
        private static string[] Files(HDEnableMode mode, bool is22Bit)
        {
            // files[k] belongs at addrs[k] because Files and Addrs list their entries in the same
            // order. HD10 and SCAN10 share the 10-bit files but target different addresses.
            switch (mode)
            {
                case HDEnableMode.HD12:
                    return new[] { ConstValue.TEMP_12BITGAMMA_FILE, ConstValue.TEMP_GREEN_12BITGAMMA_FILE, ConstValue.TEMP_BLUE_12BITGAMMA_FILE };
                case HDEnableMode.HD10:
                case HDEnableMode.SCAN10:
                    return new[] { ConstValue.TEMP_10BITGAMMA_FILE, ConstValue.TEMP_GREEN_10BITGAMMA_FILE, ConstValue.TEMP_BLUE_10BITGAMMA_FILE };
                default:
                    string[] files = { ConstValue.TEMP_GAMMA_FILE, ConstValue.TEMP_GREEN_GAMMA_FILE, ConstValue.TEMP_BLUE_GAMMA_FILE };
                    // In 22-bit mode the extend files come after the base ones, matching the REx,
                    // GEx and BEx addresses at indexes 3 to 5.
                    return is22Bit ? files.Concat(new[] { ConstValue.TEMP_EXTEND_GAMMA_FILE, ConstValue.TEMP_EXTEND_GREEN_GAMMA_FILE, ConstValue.TEMP_EXTEND_BLUE_GAMMA_FILE }).ToArray() : files;
            }
        }

        private static uint[] Addrs(HDEnableMode mode, bool is22Bit)
        {
            // HD12 and HD10 target sending-card memory, and every other mode targets
            // receiving-card memory.
            switch (mode)
            {
                case HDEnableMode.HD12:
                    return Sender12BitAddrs;
                case HDEnableMode.HD10:
                    return Sender10BitAddrs;
                case HDEnableMode.SCAN10:
                    return new uint[] { AddressMap.Scanner_Bit10GammaBase_R_Addr, AddressMap.Scanner_Bit10GammaBase_G_Addr, AddressMap.Scanner_Bit10GammaBase_B_Addr };
                default:
                    return is22Bit
                        ? new uint[] { AddressMap.Scanner_XbitOpenGammaBase_R_Addr, AddressMap.Scanner_XbitOpenGammaBase_G_Addr, AddressMap.Scanner_XbitOpenGammaBase_B_Addr,
                            AddressMap.Scanner_XbitOpenGammaBase_REx_Addr, AddressMap.Scanner_XbitOpenGammaBase_GEx_Addr, AddressMap.Scanner_XbitOpenGammaBase_BEx_Addr }
                        : new uint[] { AddressMap.Scanner_GammaBase_R_Addr, AddressMap.Scanner_GammaBase_G_Addr, AddressMap.Scanner_GammaBase_B_Addr };
            }
        }

        /// <summary>Writes the caller's table files for a mode and returns the red, green and blue
        /// values that a read-back must give.</summary>
        private static int[][] WriteTables(HDEnableMode mode, bool is22Bit, GammaSource source = GammaSource.CommonGamma)
        {
            string[] files = Files(mode, is22Bit);
            int[][] values = new int[3][];
            for (int c = 0; c < 3; c++)
            {
                switch (mode)
                {
                    case HDEnableMode.HD12:
                        // 4096 two-byte words with step 16, so the top value, 4095 * 16 + 2 =
                        // 65522, fits in 16 bits.
                        values[c] = Ramp(4096, 16, c);
                        File.WriteAllBytes(files[c], Layout(values[c], 2, 1));
                        break;
                    case HDEnableMode.HD10:
                        // Each of the 1024 values is written four times, so the file holds 4096
                        // words while the read-back must give 1024 values.
                        values[c] = Ramp(1024, 64, c);
                        File.WriteAllBytes(files[c], Layout(values[c], 2, 4));
                        break;
                    case HDEnableMode.SCAN10:
                        // TBS values go past 16 bits.
                        values[c] = Ramp(1024, source == GammaSource.TB10FTableGamma ? 4000 : 60, c);
                        // Four-byte words: with step 4000 the top is 1023 * 4000 + c, far past
                        // 65535, while step 60 tops out at 61380 + c.
                        File.WriteAllBytes(files[c], Layout(values[c], 4, 1));
                        break;
                    default:
                        values[c] = Ramp(256, 200, c);
                        File.WriteAllBytes(files[c], Layout(values[c], 2, 1));
                        if (is22Bit)
                        {
                            // Extend values are c..c+255 modulo 64. The read-back expects them
                            // above bit 16 of each base value, so green entry 1 is 201 | (2 << 16)
                            // = 131273.
                            int[] extend = Ramp(256, 1, c).Select(v => v % 64).ToArray();
                            File.WriteAllBytes(files[c + 3], Layout(extend, 2, 1));
                            values[c] = values[c].Select((v, i) => v | (extend[i] << 16)).ToArray();
                        }
                        break;
                }
            }
            return values;
        }

        [Theory]
        [InlineData(HDEnableMode.HD12, false)]
        [InlineData(HDEnableMode.HD10, false)]
        [InlineData(HDEnableMode.SCAN10, false)]
        [InlineData(HDEnableMode.SCAN, false)]
        [InlineData(HDEnableMode.SCAN, true)]
        public void SendGamma_LandsTablesAndValueInEveryCardAddressed_BackupFirst(HDEnableMode mode, bool is22Bit)
        {
            TestScreen screen = new TestScreen();
            WriteTables(mode, is22Bit);

            // 30 is the gamma value sent along with the tables, and it is checked at the mode's
            // value register below.
            Assert.True(screen.Sender().SendGamma(mode, is22Bit, 30));

            // HD12 and HD10 go to the sending cards, and every other mode goes to each receiving
            // card.
            bool toSender = mode == HDEnableMode.HD12 || mode == HDEnableMode.HD10;
            string[] files = Files(mode, is22Bit);
            uint[] addrs = Addrs(mode, is22Bit);
            // The value register depends on the mode: one for 12-bit on the sending card, one for
            // 10-bit on the sending card, and one on the receiving cards.
            uint valueReg = mode == HDEnableMode.HD12 ? 0x02000200u : mode == HDEnableMode.HD10 ? 0x02000201u : 0x02000100u;
            foreach (LCTServerStandIn.Card card in toSender ? screen.Senders : screen.ScanBoards.ToArray())
            {
                for (int k = 0; k < files.Length; k++)
                {
                    byte[] sent = File.ReadAllBytes(files[k]);
                    // Each file's bytes must appear unchanged at its address on every card
                    // addressed.
                    Assert.Equal(sent, card.Read(addrs[k], sent.Length));
                }
                Assert.Equal(30, card.Read(valueReg, 1)[0]);
            }
            // The very first request must go to destination 1, ahead of the table writes to
            // destination 0.
            Assert.Equal(1, screen.Server.Requests[0].DesAddr);
            // Sending-card tables go once per sending card; receiving-card tables once per entry.
            Assert.Equal(toSender ? 1 : 2, screen.Server.Requests.Count(r => r.DesAddr == 0 && r.RegAddr == addrs[0]));
            // The table writes at destination 0 on port 0 must each carry a different tag.
            string[] tags = screen.Server.Requests.Where(r => r.DesAddr == 0 && r.PortAddr == 0 && addrs.Contains(r.RegAddr)).Select(r => r.Tag).ToArray();
            Assert.Equal(tags.Length, tags.Distinct().Count());
        }

        [Fact]
        public void SendLowGreyPullAndGammaValue_ReachEveryReceivingCard()
        {
            TestScreen screen = new TestScreen();
            GammaSend sender = screen.Sender();

            // False sets the byte after the gamma value and true sets the next one, as the
            // three-byte read at 0x02000100 shows.
            Assert.True(sender.SendLowGreyPull(5, false));
            Assert.True(sender.SendLowGreyPull(6, true));
            Assert.True(sender.SendGammaValue(22));

            foreach (LCTServerStandIn.Card card in screen.ScanBoards)
            {
                Assert.Equal(new byte[] { 22, 5, 6 }, card.Read(0x02000100, 3));
            }
        }

        [Theory]
        [InlineData(HDEnableMode.SCAN, false, false, GammaSource.CommonGamma)]
        [InlineData(HDEnableMode.SCAN, true, false, GammaSource.CommonGamma)]
        [InlineData(HDEnableMode.SCAN10, false, false, GammaSource.CommonGamma)]
        [InlineData(HDEnableMode.SCAN10, false, true, GammaSource.TB10FTableGamma)]
        [InlineData(HDEnableMode.SCAN, false, true, GammaSource.LightTableGamma)]
        [InlineData(HDEnableMode.HD10, false, false, GammaSource.CommonGamma)]
        [InlineData(HDEnableMode.HD12, false, false, GammaSource.CommonGamma)]
        public void GetGammaTableFromHardware_GivesBackWhatSendGammaSent(HDEnableMode mode, bool is22Bit, bool isMultimodeHighDepth, GammaSource source)
        {
            TestScreen screen = new TestScreen();
            int[][] sent = WriteTables(mode, is22Bit, source);
            Assert.True(screen.Sender().SendGamma(mode, is22Bit));

            // The reader takes the same mode, 22-bit flag and source as the send. It must return
            // each colour's values as WriteTables computed them, with extended bits above bit 16
            // and the HD10 repeats collapsed to one value each.
            GammaReadFromScan reader = new GammaReadFromScan(screen.Server, TestScreen.Port, screen.Entries, is22Bit, isMultimodeHighDepth, mode, source);

            Assert.True(reader.GetGammaTableFromHardware(out GammaTable table));
            Assert.Equal(sent[0], table.R_GammaTable);
            Assert.Equal(sent[1], table.G_GammaTable);
            Assert.Equal(sent[2], table.B_GammaTable);
        }

        [Fact]
        public void SendCalls_FailWithoutASendingCardOrALayout()
        {
            TestScreen screen = new TestScreen();
            // Each sender lacks one piece: a server with no cards, a display layout, or a server
            // at all.
            GammaSend[] senders =
            {
                new GammaSend(new LCTServerStandIn(), screen.Display, null),
                new GammaSend(screen.Server, null, screen.Backups),
                new GammaSend(null, screen.Display, null)
            };

            foreach (GammaSend sender in senders)
            {
                Assert.False(sender.SendGamma(HDEnableMode.SCAN));
                Assert.False(sender.SendLowGreyPull(1, false));
                Assert.False(sender.SendGammaValue(28));
            }
            // Only the second sender uses screen.Server, and nothing may reach it; the first
            // sender holds its own fresh server.
            Assert.Empty(screen.Server.Requests);
        }

        [Fact]
        public void SendGamma_AFailedRequestStopsTheLoopAtTheNextEntry()
        {
            // No card behind the first entry's port.
            TestScreen screen = new TestScreen(false);
            // Only the second entry, on port 1, has a card. The failed request on the first entry
            // must stop the loop before port 1, so that card's red table stays all zero.
            LCTServerStandIn.Card secondEntryCard = screen.Server.Inner.AddScanBoard(TestScreen.Port, 0, 1, 0);
            WriteTables(HDEnableMode.SCAN, false);

            Assert.False(new GammaSend(screen.Server, screen.Display, null).SendGamma(HDEnableMode.SCAN));

            Assert.DoesNotContain(screen.Server.Requests, r => r.PortAddr == 1);
            Assert.Equal(new byte[512], secondEntryCard.Read(AddressMap.Scanner_GammaBase_R_Addr, 512));

            // A table file that is not there fails its packing the same way.
            TestScreen full = new TestScreen();
            // Deleting the blue base file makes SendGamma fail.
            File.Delete(ConstValue.TEMP_BLUE_GAMMA_FILE);
            Assert.False(full.Sender().SendGamma(HDEnableMode.SCAN));
        }

        [Fact]
        public void SendGamma_LeavesOutPortsWithNoAddresses()
        {
            TestScreen screen = new TestScreen();
            // COM4 gets a null display and one with an empty address list. Neither may produce a
            // request, and the send must still succeed for the other ports.
            screen.Display.LedInfoDic["COM4"] = new List<ILEDDisplayInfo> { null, new SimpleLEDDisplayInfo(new List<ScreenPortAddrInfo>()) };
            WriteTables(HDEnableMode.SCAN, false);

            Assert.True(screen.Sender().SendGamma(HDEnableMode.SCAN));

            Assert.DoesNotContain(screen.Server.Requests, r => r.PortName == "COM4");
        }

        [Fact]
        public void GetGammaTableFromHardware_FailsOnAShortOrMissingReplyOrNoPorts()
        {
            TestScreen screen = new TestScreen();
            WriteTables(HDEnableMode.SCAN, true);
            Assert.True(screen.Sender().SendGamma(HDEnableMode.SCAN, true));
            GammaTable table;

            // A reply one byte short, for the sending card, the base tables, then the extended ones only.
            screen.Server.Alter = r => ((PackageRequestReadData)r).Data = ((PackageRequestReadData)r).Data.Skip(1).ToArray();
            // With every reply one byte short, the HD12 read fails at the sending card and the
            // 22-bit SCAN read fails at the base tables.
            Assert.False(new GammaReadFromScan(screen.Server, TestScreen.Port, screen.Entries, false, false, HDEnableMode.HD12, GammaSource.CommonGamma).GetGammaTableFromHardware(out table));
            Assert.False(new GammaReadFromScan(screen.Server, TestScreen.Port, screen.Entries, true, false, HDEnableMode.SCAN, GammaSource.CommonGamma).GetGammaTableFromHardware(out table));
            // This time only the red extend reply loses its data, so the base tables read
            // correctly and the failure must come from the extended read.
            screen.Server.Alter = r =>
            {
                if (r.RegAddr == AddressMap.Scanner_XbitOpenGammaBase_REx_Addr)
                {
                    ((PackageRequestReadData)r).Data = null;
                }
            };
            Assert.False(new GammaReadFromScan(screen.Server, TestScreen.Port, screen.Entries, true, false, HDEnableMode.SCAN, GammaSource.CommonGamma).GetGammaTableFromHardware(out table));

            // No card to answer, and no port entry to read from.
            TestScreen empty = new TestScreen(false);
            // A screen with no cards gives no reply, and an empty or null entry list leaves
            // nothing to read; each case must return false.
            Assert.False(new GammaReadFromScan(empty.Server, TestScreen.Port, empty.Entries, false, false, HDEnableMode.SCAN, GammaSource.CommonGamma).GetGammaTableFromHardware(out table));
            Assert.False(new GammaReadFromScan(screen.Server, TestScreen.Port, new List<ScreenPortAddrInfo>(), false, false, HDEnableMode.SCAN, GammaSource.CommonGamma).GetGammaTableFromHardware(out table));
            Assert.False(new GammaReadFromScan(screen.Server, TestScreen.Port, null, false, false, HDEnableMode.SCAN, GammaSource.CommonGamma).GetGammaTableFromHardware(out table));
        }
    }
}
