using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipRegisterFilter;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.ProtocolEnum;
using Nova.LCT.GigabitSystem.SupperDisplayConstruct;
using Nova.LCT.Message.Client;
using Nova.Message.Common;
using Xunit;
using AddressMap = LCT.DataManager.TGDataManager.AddressMappingScanner;

namespace GammaCoreProcess.Tests
{
    /// <summary>
    /// Reads card parameters through ReadScanBoardParameters against the stand-in server, with a
    /// listener that answers each begin event as a host program does: it reads the card's
    /// parameter block (register 0x02000000, 16 bytes) with the handler the event args carry.
    /// </summary>
    public class ReadScanBoardParametersTests
    {
        /// <summary>
        /// Not readonly, because the missing-card tests swap in a card-less screen before calling
        /// Read.
        /// </summary>
        private TestScreen _screen = new TestScreen();
        private readonly List<ReadScanBoardParametersCompleteArgs> _completions = new List<ReadScanBoardParametersCompleteArgs>();
        /// <summary>
        /// Handler from the latest begin event; later SendRead calls attach it, so their replies go
        /// back into the same reader.
        /// </summary>
        private CompletePackageRequestEventHandler _handler;

        private static byte[] Parameters(ChipType chip, byte gammaValue = 28, byte grayDepth = 16, DecodeType decodeType = DecodeType.Normal, byte dataGroups = 0)
        {
            // Byte 0 holds the chip type, byte 2 the decode type, byte 3 the gamma value, byte 5
            // the gray depth and byte 15 the data-group count; the other bytes are fixed, so tests
            // vary only these.
            return new byte[] { (byte)chip, 0, (byte)decodeType, gammaValue, 0x30, grayDepth, 16, 0, 0, 0, 0, 0, 0, 0, 0, dataGroups };
        }

        private static byte[] Pattern(int length, int seed)
        {
            // Each byte is i*seed+1 cut to 8 bits, e.g. seed 3 gives 1, 4, 7, …, and i=85 gives
            // 256, which wraps to 0; tests use different seeds so that tables can be told apart.
            return Enumerable.Range(0, length).Select(i => (byte)(i * seed + 1)).ToArray();
        }

        /// <summary>Sends a read to a receiving card, answered to the reader's own handler.</summary>
        private void SendRead(uint register, int length, string tag, byte senderIndex = 0, byte portIndex = 0, ushort scanBoardIndex = 0)
        {
            // The 32-bit register is split into high and low 16-bit halves, so 0x02000000 becomes
            // 0x0200 and 0x0000.
            _screen.Server.SendRequestReadData(new PackageRequestReadData(TestScreen.Port, 254, senderIndex, 1, portIndex, scanBoardIndex,
                (ushort)(register >> 16), (ushort)register, 0, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, tag, length, null, _handler));
        }

        private void Read(bool is22Bit = false, bool readTables = false)
        {
            ReadScanBoardParameters reader = new ReadScanBoardParameters(_screen.Server, TestScreen.Port,
                new SimpleLEDDisplayInfo(_screen.Entries), null, is22Bit, readTables);
            // Subscribed before ReadParamters, since nothing is read from a card until this
            // listener sends the block read.
            reader.BeginReadScanBoardParamtersEvent += (sender, e) =>
            {
                _handler = e.ReadOneScanBoardCompleteEvent;
                SendRead(0x02000000, 16, "ReadScanBoardParameters", e.SenderIndex, e.PortIndex, e.ScanBoardIndex);
            };
            reader.CompleteScanBoardParamtersEvent += (sender, e) => _completions.Add(e);
            // The assertions that follow run right after this call, so the tests expect every
            // completion to be raised before it returns.
            reader.ReadParamters();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReadParamters_OrdinaryCard_GivesItsParametersAndTables(bool is22Bit)
        {
            LCTServerStandIn.Card card = _screen.ScanBoards[0];
            card.Write(0x02000000, Parameters(ChipType.Chip_Common, 25, 14));
            // A 22-bit read takes its tables from the XbitOpen base rather than the ordinary gamma
            // base.
            int red = is22Bit ? AddressMap.Scanner_XbitOpenGammaBase_R_Addr : AddressMap.Scanner_GammaBase_R_Addr;
            card.Write((uint)red, Pattern(512 * 3, 3));
            // Even bytes are i%64 and odd bytes are 0, so every byte pair stays below 64; e.g.
            // i=130 gives 2.
            byte[] extend = Enumerable.Range(0, 512 * 3).Select(i => (byte)(i % 2 == 0 ? i % 64 : 0)).ToArray();
            card.Write(AddressMap.Scanner_XbitOpenGammaBase_REx_Addr, extend);

            Read(is22Bit, true);

            ReadScanBoardParametersCompleteArgs done = Assert.Single(_completions);
            Assert.True(done.IsReadSuccess);
            Assert.Equal(ChipType.Chip_Common, done.ScanBoardProp.StandardLedModuleProp.DriverChipType);
            Assert.Equal(25, done.ScanBoardProp.GammaValue);
            Assert.Equal(14, done.ScanBoardProp.GrayDepth);
            // The three tables sit back to back, 512 bytes each, in the order red, green, blue.
            Assert.Equal(card.Read((uint)red, 512), done.GammaTable);
            Assert.Equal(card.Read((uint)red + 512, 512), done.GreenGammaTable);
            Assert.Equal(card.Read((uint)red + 1024, 512), done.BlueGammaTable);
            Assert.Equal(done.GammaTable, done.ScanBoardProp.RedGammaTable);
            Assert.Equal(extend.Take(512), done.ExtendGammaTable);
            Assert.Equal(extend.Skip(512).Take(512), done.ExtendGreenGammaTable);
            Assert.Equal(extend.Skip(1024), done.ExtendBlueGammaTable);
        }

        [Fact]
        public void ReadParamters_LS9960_PutsItsPmDataInItsBlockBeforeCompletion()
        {
            _screen.ScanBoards[0].Write(0x02000000, Parameters(ChipType.Chip_LS9960));
            // 0x800 is 2048 bytes of PM data, read from the register used for this chip.
            byte[] pmData = Pattern(0x800, 5);
            _screen.ScanBoards[0].Write(0x02100000, pmData);

            Read();

            ReadScanBoardParametersCompleteArgs done = Assert.Single(_completions);
            Assert.Equal(pmData, done.ScanBoardProp.LS9960Data.PmData);
        }

        [Fact]
        public void ReadParamters_LSRegisterChip_PutsThePmDataOfItsRegisterInItsBlock()
        {
            _screen.ScanBoards[0].Write(0x02000000, Parameters(ChipType.Chip_LS9926));
            byte[] pmData = Pattern(0x800, 7);
            _screen.ScanBoards[0].Write(0x02300000, pmData);

            Read();

            ReadScanBoardParametersCompleteArgs done = Assert.Single(_completions);
            Assert.Equal(pmData, done.ScanBoardProp.LS9926Data.PmData);
        }

        [Fact]
        public void ReadParamters_FirstCardMissing_ReadsTheNext()
        {
            // The only card is on port 1, so the read on port 0 fails and the reader must go on to
            // the next entry.
            _screen = new TestScreen(false);
            _screen.Server.Inner.AddScanBoard(TestScreen.Port, 0, 1, 0).Write(0x02000000, Parameters(ChipType.Chip_Common, 31));

            Read();

            ReadScanBoardParametersCompleteArgs done = Assert.Single(_completions);
            Assert.True(done.IsReadSuccess);
            Assert.Equal(31, done.ScanBoardProp.GammaValue);
        }

        [Fact]
        public void ReadParamters_EveryCardFailing_CompletesWithFalseAndTheFailedRequest()
        {
            _screen = new TestScreen(false);

            Read();

            ReadScanBoardParametersCompleteArgs done = Assert.Single(_completions);
            Assert.False(done.IsReadSuccess);
            Assert.NotNull(done.Request);
            // One request per entry, for port 0 and then port 1; with no cards, both fail.
            Assert.Equal(new byte[] { 0, 1 }, _screen.Server.Requests.Select(r => r.PortAddr));
        }

        [Fact]
        public void SecondPmReply_RecomputesTheLSChipsConfig()
        {
            LCTServerStandIn.Card card = _screen.ScanBoards[0];
            // Decode type and data-group count are set in the block so the test can see where the
            // first PM bytes come from.
            card.Write(0x02000000, Parameters(ChipType.Chip_LS9929, decodeType: DecodeType.Decoder138, dataGroups: 3));
            card.Write(AddressMap.Scanner_GammaBase_R_Addr, Pattern(512, 9));
            byte[] secondPm = Pattern(0x800, 11);
            card.Write(0x02200000, secondPm);
            Read(false, true);

            // The tag alone makes the reader handle this reply as a second PM read, which yields a
            // second completion.
            SendRead(0x02200000, 0x800, "ReadScannerParametersSc9918Special");

            Assert.Equal(2, _completions.Count);
            Nova.LCT.GigabitSystem.ChipDataClass.LS9929Data data = _completions[1].ScanBoardProp.LS9929Data;
            // The first two PM bytes come from the block's decode type and group count, not from
            // the bytes just read; the rest come from secondPm.
            Assert.Equal(new byte[] { (byte)DecodeType.Decoder138, 3 }, data.PmData.Take(2));
            Assert.Equal(secondPm.Skip(2), data.PmData.Skip(2));
            Assert.Equal(Pattern(512, 9), data.GameTable);
        }

        [Theory]
        [InlineData(ChipType.Chip_LS9930)]
        [InlineData(ChipType.Chip_Common)]
        public void SpecialRegisterReply_ReachesOnlyAChipThatSupportsIt(ChipType chip)
        {
            _screen.ScanBoards[0].Write(0x02000000, Parameters(chip));
            _screen.ScanBoards[0].Write(0x02400000, Pattern(16, 13));
            Read();

            SendRead(0x02400000, 16, "ReadSpecialRegister");

            Assert.Equal(2, _completions.Count);
            LSChipRegisterProperty property = _completions[1].ScanBoardProp.ChipPropey as LSChipRegisterProperty;
            // With the null-conditional, a Common chip gives null whether its ChipPropey is some
            // other type or has no special data.
            Assert.Equal(chip == ChipType.Chip_LS9930 ? Pattern(16, 13) : null, property?.SpecialGroupData);
        }

        [Fact]
        public void TableReads_LeaveOutAnInvalidExtendedTableAndAFileLongerThan512Bytes()
        {
            LCTServerStandIn.Card card = _screen.ScanBoards[0];
            card.Write(0x02000000, Parameters(ChipType.Chip_Common));
            card.Write(AddressMap.Scanner_GammaBase_R_Addr, Pattern(512 * 3, 3));
            // Extended red has words of 64 and above; extended green is valid.
            card.Write(AddressMap.Scanner_XbitOpenGammaBase_REx_Addr, Pattern(512, 1));
            // Byte pairs 5,0 and 6,0 stay below 64, so this extended green table is kept.
            card.Write(AddressMap.Scanner_XbitOpenGammaBase_GEx_Addr, new byte[] { 5, 0, 6, 0 });
            // Appends one byte to the red table's local file once its read is done, making the
            // file 513 bytes long.
            _screen.Server.Alter = r =>
            {
                if (r.Tag == "ReadRedGammaTable")
                {
                    File.AppendAllText(((PackageRequestReadFile)r).LocalFilePath, "x");
                }
            };

            Read(false, true);

            ReadScanBoardParametersCompleteArgs done = Assert.Single(_completions);
            // The over-long red table is dropped and left as zeros, while green is still taken
            // from the card.
            Assert.Equal(new byte[512], done.GammaTable);
            Assert.Equal(Pattern(512 * 3, 3).Skip(512).Take(512), done.GreenGammaTable);
            // The invalid extended red table is likewise left as zeros.
            Assert.Equal(new byte[512], done.ExtendGammaTable);
            Assert.Equal(new byte[] { 5, 0, 6, 0 }, done.ExtendGreenGammaTable.Take(4));
        }
    }
}
