// Stand-in for the outside SDK's request packages (Nova.Message.Common) and their link result
// (Nova.IO.Port): plain data that the protocol builders fill and the server completes.
using System;
using Nova.IO.Port;

namespace Nova.IO.Port
{
    /// <summary>Outcome of the link to the card; Ok is the one success value.</summary>
    public enum CommResults
    {
        Ok,
        Timeout
    }
}

namespace Nova.Message.Common
{
    /// <summary>Whether the request could be packed (for a file, whether the file could be read).</summary>
    public enum PackageResults
    {
        Success,
        Failed
    }

    public delegate void BeginPackageRequestEventHandler(object sender, BeginPackageRequestEventArgs e);

    public delegate void CompletePackageRequestEventHandler(object sender, CompletePackageRequestEventArgs e);

    public class BeginPackageRequestEventArgs : EventArgs
    {
        public BeginPackageRequestEventArgs(PackageBase request)
        {
            Request = request;
        }

        public PackageBase Request { get; }
    }

    public class CompletePackageRequestEventArgs : EventArgs
    {
        public CompletePackageRequestEventArgs(PackageBase request)
        {
            Request = request;
        }

        public PackageBase Request { get; }
    }

    /// <summary>
    /// One request to a card: the port name, the sender (DesAddr), and either the sending card
    /// itself or a receiving card behind one of its output ports (PortAddr, ScanBoardAddr, which
    /// may be the broadcast address), plus the register address it reads or writes.
    /// </summary>
    public abstract class PackageBase
    {
        protected PackageBase(string portName, byte desAddr, bool isToSender, byte portAddr, ushort scanBoardAddr,
            uint regAddr, int timeout, string tag, BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
        {
            PortName = portName;
            DesAddr = desAddr;
            IsToSender = isToSender;
            PortAddr = portAddr;
            ScanBoardAddr = scanBoardAddr;
            RegAddr = regAddr;
            Timeout = timeout;
            Tag = tag;
            BeginRequestEvent = beginRequestEvent;
            CompleteRequestEvent = completeRequestEvent;
            PackResult = PackageResults.Failed;
            CommResult = CommResults.Timeout;
        }

        public string PortName { get; }
        public byte DesAddr { get; }
        public bool IsToSender { get; }
        public byte PortAddr { get; }
        public ushort ScanBoardAddr { get; }
        public uint RegAddr { get; }
        public int Timeout { get; }
        public string Tag { get; }
        public BeginPackageRequestEventHandler BeginRequestEvent { get; set; }
        public CompletePackageRequestEventHandler CompleteRequestEvent { get; set; }
        public PackageResults PackResult { get; set; }
        public CommResults CommResult { get; set; }
        public byte AckCode { get; set; }
    }

    /// <summary>Reads DataLength bytes from the register into Data.</summary>
    public class PackageRequestReadData : PackageBase
    {
        /// <param name="srcAddr">the host's own address on the link</param>
        /// <param name="deviceType">0 targets the sending card itself, any other value a receiving card</param>
        /// <param name="regAddrHigh">high 16-bit word of the register address</param>
        /// <param name="regAddrLow">low 16-bit word of the register address</param>
        /// <param name="reserved">unused, 0</param>
        public PackageRequestReadData(string portName, byte srcAddr, byte desAddr, byte deviceType, byte portAddr,
            ushort scanBoardAddr, ushort regAddrHigh, ushort regAddrLow, byte reserved, int timeout, string tag,
            int dataLength, BeginPackageRequestEventHandler beginRequestEvent,
            CompletePackageRequestEventHandler completeRequestEvent)
            : base(portName, desAddr, deviceType == 0, portAddr, scanBoardAddr, ((uint)regAddrHigh << 16) | regAddrLow,
                timeout, tag, beginRequestEvent, completeRequestEvent)
        {
            DataLength = dataLength;
        }

        public int DataLength { get; }
        public byte[] Data { get; set; }
    }

    /// <summary>Writes Data to the register.</summary>
    public class PackageRequestWriteData : PackageBase
    {
        public PackageRequestWriteData(string portName, byte desAddr, bool isToSender, byte portAddr,
            ushort scanBoardAddr, uint regAddr, int timeout, string tag, byte[] data,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
            : base(portName, desAddr, isToSender, portAddr, scanBoardAddr, regAddr, timeout, tag, beginRequestEvent,
                completeRequestEvent)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }

    /// <summary>Writes the bytes of a local file from the register address on.</summary>
    public class PackageRequestWriteFile : PackageBase
    {
        public PackageRequestWriteFile(string portName, byte desAddr, bool isToSender, byte portAddr,
            ushort scanBoardAddr, uint regAddr, int timeout, string tag, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
            : base(portName, desAddr, isToSender, portAddr, scanBoardAddr, regAddr, timeout, tag, beginRequestEvent,
                completeRequestEvent)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }

    /// <summary>Reads Length bytes from the register address into a local file.</summary>
    public class PackageRequestReadFile : PackageBase
    {
        public PackageRequestReadFile(string portName, byte desAddr, bool isToSender, byte portAddr,
            ushort scanBoardAddr, uint regAddr, int length, int timeout, string tag, string localFilePath,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler completeRequestEvent)
            : base(portName, desAddr, isToSender, portAddr, scanBoardAddr, regAddr, timeout, tag, beginRequestEvent,
                completeRequestEvent)
        {
            Length = length;
            LocalFilePath = localFilePath;
        }

        public int Length { get; }
        public string LocalFilePath { get; }
    }
}
