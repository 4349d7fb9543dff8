// Stand-in for the outside SDK's protocol builders and parsers (Nova.Equipment.Protocol.TGProtocol):
// each builder makes the request for one table or register at its own address (see the stand-in
// server's top comment), so that what is written reads back from the same place.
using Nova.IO.Port;
using Nova.Message.Common;
using static LCT.DataManager.TGDataManager;

namespace Nova.Equipment.Protocol.TGProtocol
{
    /// <summary>
    /// isRetry asks the server to resend after a failed link; the stand-in's link does not fail,
    /// so it goes unused. addrOffset is added to the table's address. The extended tables have
    /// one address whatever the 22-bit switch. A parser gives the reply and says whether the
    /// request came back whole.
    /// </summary>
    public static class TGProtocolParser
    {
        private const uint REG_GAMMA_VALUE = 0x02000100;
        private const uint REG_LOW_GRAY_PULL = 0x02000101;
        private const uint REG_LOW_GRAY_PULL_NEW = 0x02000102;
        private const uint REG_SENDER_12BIT_GAMMA_VALUE = 0x02000200;
        private const uint REG_SENDER_10BIT_GAMMA_VALUE = 0x02000201;
        private const uint REG_PM9960 = 0x02100000;
        /// <summary>Replies longer than this come in several packages.</summary>
        private const int PACKAGE_LENGTH = 256;

        public static PackageRequestWriteFile SetSender_RedGammaTable(string portName, byte senderIndex, int timeout, string tag, bool isRetry,
            string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            return SenderFile(portName, senderIndex, 0x0E000000, timeout, tag, fileName, addrOffset, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteFile SetSender_GreenGammaTable(string portName, byte senderIndex, int timeout, string tag, bool isRetry,
            string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            return SenderFile(portName, senderIndex, 0x0E100000, timeout, tag, fileName, addrOffset, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteFile SetSender_BlueGammaTable(string portName, byte senderIndex, int timeout, string tag, bool isRetry,
            string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            return SenderFile(portName, senderIndex, 0x0E200000, timeout, tag, fileName, addrOffset, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteFile SetSender_Red10GammaTable(string portName, byte senderIndex, int timeout, string tag, bool isRetry,
            string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            return SenderFile(portName, senderIndex, 0x0E002000, timeout, tag, fileName, addrOffset, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteFile SetSender_Green10GammaTable(string portName, byte senderIndex, int timeout, string tag, bool isRetry,
            string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            return SenderFile(portName, senderIndex, 0x0E102000, timeout, tag, fileName, addrOffset, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteFile SetSender_Blue10GammaTable(string portName, byte senderIndex, int timeout, string tag, bool isRetry,
            string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            return SenderFile(portName, senderIndex, 0x0E202000, timeout, tag, fileName, addrOffset, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteFile SetRedGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, bool isRetry, string fileName, int addrOffset,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            int addr = is22Bit ? AddressMappingScanner.Scanner_XbitOpenGammaBase_R_Addr : AddressMappingScanner.Scanner_GammaBase_R_Addr;
            return ScannerFile(portName, senderIndex, portIndex, scanBoardIndex, addr, timeout, tag, fileName, addrOffset,
                beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteFile SetGreenGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, bool isRetry, string fileName, int addrOffset,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            int addr = is22Bit ? AddressMappingScanner.Scanner_XbitOpenGammaBase_G_Addr : AddressMappingScanner.Scanner_GammaBase_G_Addr;
            return ScannerFile(portName, senderIndex, portIndex, scanBoardIndex, addr, timeout, tag, fileName, addrOffset,
                beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteFile SetBlueGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, bool isRetry, string fileName, int addrOffset,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            int addr = is22Bit ? AddressMappingScanner.Scanner_XbitOpenGammaBase_B_Addr : AddressMappingScanner.Scanner_GammaBase_B_Addr;
            return ScannerFile(portName, senderIndex, portIndex, scanBoardIndex, addr, timeout, tag, fileName, addrOffset,
                beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteFile SetExtendRedGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, bool isRetry, string fileName, int addrOffset,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            return ScannerFile(portName, senderIndex, portIndex, scanBoardIndex, AddressMappingScanner.Scanner_XbitOpenGammaBase_REx_Addr,
                timeout, tag, fileName, addrOffset, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteFile SetExtendGreenGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, bool isRetry, string fileName, int addrOffset,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            return ScannerFile(portName, senderIndex, portIndex, scanBoardIndex, AddressMappingScanner.Scanner_XbitOpenGammaBase_GEx_Addr,
                timeout, tag, fileName, addrOffset, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteFile SetExtendBlueGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, bool isRetry, string fileName, int addrOffset,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            return ScannerFile(portName, senderIndex, portIndex, scanBoardIndex, AddressMappingScanner.Scanner_XbitOpenGammaBase_BEx_Addr,
                timeout, tag, fileName, addrOffset, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteFile Set10BitRedGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, bool isRetry, string fileName, int addrOffset, bool is22Bit,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            int addr = is22Bit ? AddressMappingScanner.Scanner_XbitOpenBit10GammaBase_R_Addr : AddressMappingScanner.Scanner_Bit10GammaBase_R_Addr;
            return ScannerFile(portName, senderIndex, portIndex, scanBoardIndex, addr, timeout, tag, fileName, addrOffset,
                beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteFile Set10BitGreenGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, bool isRetry, string fileName, int addrOffset, bool is22Bit,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            int addr = is22Bit ? AddressMappingScanner.Scanner_XbitOpenBit10GammaBase_G_Addr : AddressMappingScanner.Scanner_Bit10GammaBase_G_Addr;
            return ScannerFile(portName, senderIndex, portIndex, scanBoardIndex, addr, timeout, tag, fileName, addrOffset,
                beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteFile Set10BitBlueGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, bool isRetry, string fileName, int addrOffset, bool is22Bit,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            int addr = is22Bit ? AddressMappingScanner.Scanner_XbitOpenBit10GammaBase_B_Addr : AddressMappingScanner.Scanner_Bit10GammaBase_B_Addr;
            return ScannerFile(portName, senderIndex, portIndex, scanBoardIndex, addr, timeout, tag, fileName, addrOffset,
                beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteData SetSender_12bitGammaValue(string portName, byte senderIndex, int timeout, string tag, bool isRetry,
            byte gammaValue, BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            return new PackageRequestWriteData(portName, senderIndex, true, 0, 0, REG_SENDER_12BIT_GAMMA_VALUE, timeout, tag,
                new[] { gammaValue }, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteData SetSender_10bitGammaValue(string portName, byte senderIndex, int timeout, string tag, bool isRetry,
            byte gammaValue, BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            return new PackageRequestWriteData(portName, senderIndex, true, 0, 0, REG_SENDER_10BIT_GAMMA_VALUE, timeout, tag,
                new[] { gammaValue }, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteData SetGamma(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, bool isRetry, int gammaValue, BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            return new PackageRequestWriteData(portName, senderIndex, false, portIndex, scanBoardIndex, REG_GAMMA_VALUE, timeout,
                tag, new[] { (byte)gammaValue }, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteData SetLowGrayPull(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, bool isRetry, byte data, BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            return new PackageRequestWriteData(portName, senderIndex, false, portIndex, scanBoardIndex, REG_LOW_GRAY_PULL, timeout,
                tag, new[] { data }, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestWriteData SetLowGrayPullNew(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, bool isRetry, byte data, BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            return new PackageRequestWriteData(portName, senderIndex, false, portIndex, scanBoardIndex, REG_LOW_GRAY_PULL_NEW, timeout,
                tag, new[] { data }, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestReadFile ReadRedGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, string localFilePath,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            int addr = is22Bit ? AddressMappingScanner.Scanner_XbitOpenGammaBase_R_Addr : AddressMappingScanner.Scanner_GammaBase_R_Addr;
            return ScannerTable(portName, senderIndex, portIndex, scanBoardIndex, addr, timeout, tag, localFilePath, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestReadFile ReadGreenGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, string localFilePath,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            int addr = is22Bit ? AddressMappingScanner.Scanner_XbitOpenGammaBase_G_Addr : AddressMappingScanner.Scanner_GammaBase_G_Addr;
            return ScannerTable(portName, senderIndex, portIndex, scanBoardIndex, addr, timeout, tag, localFilePath, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestReadFile ReadBlueGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, string localFilePath,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            int addr = is22Bit ? AddressMappingScanner.Scanner_XbitOpenGammaBase_B_Addr : AddressMappingScanner.Scanner_GammaBase_B_Addr;
            return ScannerTable(portName, senderIndex, portIndex, scanBoardIndex, addr, timeout, tag, localFilePath, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestReadFile ReadExtendRedGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, string localFilePath,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            return ScannerTable(portName, senderIndex, portIndex, scanBoardIndex, AddressMappingScanner.Scanner_XbitOpenGammaBase_REx_Addr, timeout,
                tag, localFilePath, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestReadFile ReadExtendGreenGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, string localFilePath,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            return ScannerTable(portName, senderIndex, portIndex, scanBoardIndex, AddressMappingScanner.Scanner_XbitOpenGammaBase_GEx_Addr, timeout,
                tag, localFilePath, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestReadFile ReadExtendBlueGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, string localFilePath,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            return ScannerTable(portName, senderIndex, portIndex, scanBoardIndex, AddressMappingScanner.Scanner_XbitOpenGammaBase_BEx_Addr, timeout,
                tag, localFilePath, beginRequestEvent, completeRequestEvent);
        }

        public static PackageRequestReadData ReadScanner_DMPM(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex,
            int timeout, string tag, int dataLength,
            BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            return new PackageRequestReadData(portName, 254, senderIndex, 1, portIndex, scanBoardIndex, (ushort)(REG_PM9960 >> 16),
                (ushort)(REG_PM9960 & 0xFFFF), 0, timeout, tag, dataLength, beginRequestEvent, completeRequestEvent);
        }

        public static bool ParseRedGammaTable(PackageRequestReadFile request, out string localFilePath)
        {
            return ParseTableFile(request, out localFilePath);
        }

        public static bool ParseExtendRedGammaTable(PackageRequestReadFile request, out string localFilePath)
        {
            return ParseTableFile(request, out localFilePath);
        }

        public static bool ParseExtendGreenGammaTable(PackageRequestReadFile request, out string localFilePath)
        {
            return ParseTableFile(request, out localFilePath);
        }

        public static bool ParseExtendBlueGammaTable(PackageRequestReadFile request, out string localFilePath)
        {
            return ParseTableFile(request, out localFilePath);
        }

        public static bool ParseScanner_DMPM(PackageRequestReadData request, out byte[] data, out int packagesRecv)
        {
            packagesRecv = request.Data == null ? 0 : (request.Data.Length + PACKAGE_LENGTH - 1) / PACKAGE_LENGTH;
            return ParseOnePackageSBParameters(request, out data);
        }

        public static bool ParseScanner_DMSecond(PackageRequestReadData request, out byte[] data, out int packagesRecv)
        {
            return ParseScanner_DMPM(request, out data, out packagesRecv);
        }

        public static bool ParseOnePackageSBParameters(PackageRequestReadData request, out byte[] data)
        {
            data = request.Data;
            return request.CommResult == CommResults.Ok && data != null && data.Length == request.DataLength;
        }

        private static PackageRequestReadFile ScannerTable(string portName, byte senderIndex, byte portIndex,
            ushort scanBoardIndex, int addr, int timeout, string tag, string localFilePath,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            return new PackageRequestReadFile(portName, senderIndex, false, portIndex, scanBoardIndex, (uint)addr,
                AddressMappingScanner.Scanner_Gamma_8Bit_Len, timeout, tag, localFilePath, beginRequestEvent,
                completeRequestEvent);
        }

        private static bool ParseTableFile(PackageRequestReadFile request, out string localFilePath)
        {
            localFilePath = request.LocalFilePath;
            return request.CommResult == CommResults.Ok;
        }

        private static PackageRequestWriteFile SenderFile(string portName, byte senderIndex, uint addr, int timeout,
            string tag, string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            return new PackageRequestWriteFile(portName, senderIndex, true, 0, 0, addr + (uint)addrOffset, timeout, tag,
                fileName, beginRequestEvent, completeRequestEvent);
        }

        private static PackageRequestWriteFile ScannerFile(string portName, byte senderIndex, byte portIndex,
            ushort scanBoardIndex, int addr, int timeout, string tag, string fileName, int addrOffset,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            return new PackageRequestWriteFile(portName, senderIndex, false, portIndex, scanBoardIndex,
                (uint)(addr + addrOffset), timeout, tag, fileName, beginRequestEvent, completeRequestEvent);
        }
    }
}
