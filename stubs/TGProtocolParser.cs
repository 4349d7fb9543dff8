// Stand-in for the outside SDK's protocol builders and parsers (Nova.Equipment.Protocol.TGProtocol).
using System;
using Nova.Message.Common;

namespace Nova.Equipment.Protocol.TGProtocol
{
    public static class TGProtocolParser
    {
        public static PackageRequestWriteFile SetSender_RedGammaTable(string portName, byte senderIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteFile SetSender_GreenGammaTable(string portName, byte senderIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteFile SetSender_BlueGammaTable(string portName, byte senderIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteFile SetSender_Red10GammaTable(string portName, byte senderIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteFile SetSender_Green10GammaTable(string portName, byte senderIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteFile SetSender_Blue10GammaTable(string portName, byte senderIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteFile SetRedGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteFile SetGreenGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteFile SetBlueGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteFile SetExtendRedGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteFile SetExtendGreenGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteFile SetExtendBlueGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteFile Set10BitRedGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, bool is22Bit, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteFile Set10BitGreenGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, bool is22Bit, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteFile Set10BitBlueGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, bool isRetry, string fileName, int addrOffset, bool is22Bit, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteData SetSender_12bitGammaValue(string portName, byte senderIndex, int timeout, string tag, bool isRetry, byte gammaValue, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteData SetSender_10bitGammaValue(string portName, byte senderIndex, int timeout, string tag, bool isRetry, byte gammaValue, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteData SetGamma(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, bool isRetry, int gammaValue, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteData SetLowGrayPull(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, bool isRetry, byte data, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestWriteData SetLowGrayPullNew(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, bool isRetry, byte data, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestReadFile ReadRedGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, string localFilePath, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestReadFile ReadGreenGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, string localFilePath, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestReadFile ReadBlueGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, string localFilePath, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestReadFile ReadExtendRedGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, string localFilePath, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestReadFile ReadExtendGreenGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, string localFilePath, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestReadFile ReadExtendBlueGammaTable(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, string localFilePath, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent, bool is22Bit)
        {
            throw new NotImplementedException();
        }

        public static PackageRequestReadData ReadScanner_DMPM(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex, int timeout, string tag, int dataLength, BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
        {
            throw new NotImplementedException();
        }

        public static bool ParseRedGammaTable(PackageRequestReadFile request, out string localFilePath)
        {
            throw new NotImplementedException();
        }

        public static bool ParseExtendRedGammaTable(PackageRequestReadFile request, out string localFilePath)
        {
            throw new NotImplementedException();
        }

        public static bool ParseExtendGreenGammaTable(PackageRequestReadFile request, out string localFilePath)
        {
            throw new NotImplementedException();
        }

        public static bool ParseExtendBlueGammaTable(PackageRequestReadFile request, out string localFilePath)
        {
            throw new NotImplementedException();
        }

        public static bool ParseScanner_DMPM(PackageRequestReadData request, out byte[] data, out int packagesRecv)
        {
            throw new NotImplementedException();
        }

        public static bool ParseScanner_DMSecond(PackageRequestReadData request, out byte[] data, out int packagesRecv)
        {
            throw new NotImplementedException();
        }

        public static bool ParseOnePackageSBParameters(PackageRequestReadData request, out byte[] data)
        {
            throw new NotImplementedException();
        }
    }
}
