// Stand-in for the outside SDK's data layer (LCT.DataManager, LCT.Utils.Models): the synchronous
// reads, the receiving card's address map, and the card positions and table addresses they use.
using System.Threading;
using LCT.Utils.Models;
using Nova.IO.Port;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using Nova.Message.Common;

namespace LCT.Utils.Models
{
    /// <summary>One receiving card: port name, sender, output port and card index.</summary>
    public class ScanBoardPositionNew
    {
        public string SelectedPortName { get; set; }
        public int SenderIndex { get; set; }
        public int PortIndex { get; set; }
        public int ScanBdIndex { get; set; }
    }

    /// <summary>Where a card keeps its red, green and blue tables, and their length in bytes.</summary>
    public class GammaAddr
    {
        public bool HasExAddr { get; set; }
        public int R_Addr { get; set; }
        public int G_Addr { get; set; }
        public int B_Addr { get; set; }
        public int R_Addr_Ex { get; set; }
        public int G_Addr_Ex { get; set; }
        public int B_Addr_Ex { get; set; }
        public int GammaTableAddrLen { get; set; }
    }
}

namespace LCT.DataManager
{
    public static class TGDataManager
    {
        /// <summary>Reads through the proxy and waits for the reply: the bytes, or null on failure.</summary>
        public static class MarsDataSend
        {
            public static byte[] ReceiveCommandByScanner(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanBdPost,
                int addr, string tag, int length)
            {
                return Receive(serverProxy, scanBdPost, 1, addr, tag, length);
            }

            public static byte[] ReceiveCommandBySender(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanBdPost,
                int addr, string tag, int length)
            {
                return Receive(serverProxy, scanBdPost, 0, addr, tag, length);
            }

            private static byte[] Receive(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanBdPost, byte deviceType,
                int addr, string tag, int length)
            {
                using (ManualResetEvent done = new ManualResetEvent(false))
                {
                    PackageRequestReadData request = new PackageRequestReadData(scanBdPost.SelectedPortName, 254,
                        (byte)scanBdPost.SenderIndex, deviceType, (byte)scanBdPost.PortIndex, (ushort)scanBdPost.ScanBdIndex,
                        (ushort)(addr >> 16), (ushort)addr, 0, CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, tag, length, null,
                        (sender, e) => done.Set());
                    serverProxy.SendRequestReadData(request);
                    bool isOK = done.WaitOne(request.Timeout) && request.PackResult == PackageResults.Success &&
                                request.CommResult == CommResults.Ok && request.AckCode == 0;
                    return isOK ? request.Data : null;
                }
            }
        }

        /// <summary>
        /// Receiving-card table addresses. The red, green and blue tables of each kind lie back to
        /// back (G = R + length, B = R + 2 length). An 8-bit table is 256 16-bit words, a 10-bit
        /// table 1024 32-bit words and a TBS 8-bit table 256 32-bit words, all little-endian.
        /// </summary>
        public static class AddressMappingScanner
        {
            public const int Scanner_Gamma_8Bit_Len = 512;
            public const int Scanner_Gamma_10Bit_Len = 4096;
            public const int Scanner_Gamma_TBS_Bit8_Len = 1024;

            public const int Scanner_GammaBase_R_Addr = 0x04000000;
            public const int Scanner_GammaBase_G_Addr = 0x04000200;
            public const int Scanner_GammaBase_B_Addr = 0x04000400;
            public const int Scanner_XbitOpenGammaBase_R_Addr = 0x04010000;
            public const int Scanner_XbitOpenGammaBase_G_Addr = 0x04010200;
            public const int Scanner_XbitOpenGammaBase_B_Addr = 0x04010400;
            public const int Scanner_XbitOpenGammaBase_REx_Addr = 0x04020000;
            public const int Scanner_XbitOpenGammaBase_GEx_Addr = 0x04020200;
            public const int Scanner_XbitOpenGammaBase_BEx_Addr = 0x04020400;

            public const int Scanner_Bit10GammaBase_R_Addr = 0x04030000;
            public const int Scanner_Bit10GammaBase_G_Addr = 0x04031000;
            public const int Scanner_Bit10GammaBase_B_Addr = 0x04032000;
            public const int Scanner_XbitOpenBit10GammaBase_R_Addr = 0x04040000;
            public const int Scanner_XbitOpenBit10GammaBase_G_Addr = 0x04041000;
            public const int Scanner_XbitOpenBit10GammaBase_B_Addr = 0x04042000;

            public const int Scanner_TBS_Bit8GammaBase_R_Addr = 0x04050000;
            public const int Scanner_TBS_Bit8GammaBase_G_Addr = 0x04050400;
            public const int Scanner_TBS_Bit8GammaBase_B_Addr = 0x04050800;
            public const int Scanner_TBS_XbitOpenBit8GammaBase_R_Addr = 0x04060000;
            public const int Scanner_TBS_XbitOpenBit8GammaBase_G_Addr = 0x04060400;
            public const int Scanner_TBS_XbitOpenBit8GammaBase_B_Addr = 0x04060800;
        }
    }
}
