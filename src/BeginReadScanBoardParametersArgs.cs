/*
 * Bundles the arguments of a request to start reading one scan board's parameters: the serial
 * port, the sender, port and scan board indexes, and a callback for the completed package request.
 * The constructor sets every value once, and the properties only read them back.
 */
using System;
using Nova.Message.Common;

namespace GammaCoreProcess
{
    /// <summary>
    /// Handler signature for events that carry a BeginReadScanBoardParametersArgs instance.
    /// </summary>
    public delegate void BeginReadSBParametersEventHandler(object sender, BeginReadScanBoardParametersArgs e);
    public class BeginReadScanBoardParametersArgs : EventArgs
    {
        private readonly string _commPort;
        private readonly byte _portIndex;

        private readonly byte _senderIndex;
        private readonly ushort _scanBoardIndex;
        /// <summary>
        /// Stored as given, including null. This class never invokes it.
        /// </summary>
        private readonly CompletePackageRequestEventHandler _readOneScanBoardCompleteEvent;

        /// <summary>
        /// 串口号
        /// </summary>
        public string CommPort
        {
            get { return _commPort; }
        }

        public byte SenderIndex
        {
            get { return _senderIndex; }
        }

        public byte PortIndex
        {
            get { return _portIndex; }
        }

        public ushort ScanBoardIndex
        {
            get { return _scanBoardIndex; }
        }

        public CompletePackageRequestEventHandler ReadOneScanBoardCompleteEvent
        {
            get { return _readOneScanBoardCompleteEvent; }
        }

        /// <summary>
        /// Takes senderIndex before portIndex, which is the reverse of the field order, so
        /// positional callers must pass them in this order.
        /// </summary>
        public BeginReadScanBoardParametersArgs(string commPort, byte senderIndex, byte portIndex, ushort scanBoardIndex, CompletePackageRequestEventHandler readOneScanBoardCompleteEvent)
        {
            _commPort = commPort;
            _senderIndex = senderIndex;
            _portIndex = portIndex;
            _scanBoardIndex = scanBoardIndex;
            _readOneScanBoardCompleteEvent = readOneScanBoardCompleteEvent;
        }
    }
}
