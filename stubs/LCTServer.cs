// Stand-in for the outside SDK's control-server proxy (Nova.LCT.Message.Client), and a plain stand-in
// for the control server itself with its sending and receiving cards: no hardware, no network.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Nova.IO.Port;
using Nova.LCT.GigabitSystem.Common;
using Nova.Message.Common;

namespace Nova.LCT.Message.Client
{
    /// <summary>The control server that carries requests to the sending and receiving cards.</summary>
    public interface ILCTServerBaseProxy
    {
        /// <summary>The sending cards the server has found.</summary>
        ICollection EquipmentTable { get; }

        void SendRequestReadData(PackageRequestReadData request);
        void SendRequestWriteData(PackageRequestWriteData request);
        void SendRequestReadFile(PackageRequestReadFile request);
        void SendRequestWriteFile(PackageRequestWriteFile request);
    }

    /// <summary>
    /// Stand-in control server. It holds the sending cards (by port name and sender index) and
    /// the receiving cards (by port name, sender, output port and card index) that its user adds,
    /// each with a sparse memory whose unwritten bytes read 0. A request to a card that is not
    /// there fails (CommResult Timeout); a file to send that is not there fails its packing.
    ///
    /// Registers, on the receiving card unless said: scan-board parameters at 0x02000000, 16
    /// bytes (layout at the top of ScanBoardProperty.cs); gamma value 0x02000100; low-grey slope
    /// 0x02000101, its new form 0x02000102; LS9960 PM data 0x02100000, the second PM block
    /// 0x02200000, the register chips' PM data 0x02300000 and their special register group
    /// 0x02400000, 0x800 bytes each; on the sending card, 12-bit gamma value 0x02000200 and
    /// 10-bit 0x02000201. Tables: TGDataManager.AddressMappingScanner on the receiving card;
    /// 12-bit R, G, B at 0x0E000000, 0x0E100000, 0x0E200000 and 10-bit at 0x0E002000,
    /// 0x0E102000, 0x0E202000 on the sending card, 8192 bytes each.
    ///
    /// Order of work, as a one-thread message pump: a request sent from outside any handler is
    /// done before the send returns; a request sent from inside a begin or complete handler is
    /// queued and done after the current handler returns, in the order sent.
    /// </summary>
    public class LCTServerStandIn : ILCTServerBaseProxy
    {
        /// <summary>A card's memory.</summary>
        public class Card
        {
            private readonly Dictionary<uint, byte> _memory = new Dictionary<uint, byte>();

            public byte[] Read(uint addr, int length)
            {
                byte[] data = new byte[length];
                for (int i = 0; i < length; i++)
                {
                    _memory.TryGetValue(addr + (uint)i, out data[i]);
                }
                return data;
            }

            public void Write(uint addr, byte[] data)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    _memory[addr + (uint)i] = data[i];
                }
            }
        }

        private readonly Dictionary<string, Card> _senders = new Dictionary<string, Card>();
        private readonly Dictionary<string, Card> _scanBoards = new Dictionary<string, Card>();
        private readonly Queue<PackageBase> _queue = new Queue<PackageBase>();
        private bool _isWorking;

        public ICollection EquipmentTable
        {
            get { return _senders.Keys; }
        }

        public Card AddSender(string portName, byte senderIndex)
        {
            string key = portName + "|" + senderIndex;
            if (!_senders.ContainsKey(key))
            {
                _senders.Add(key, new Card());
            }
            return _senders[key];
        }

        /// <summary>Adds a receiving card, and its sending card if that is not there yet.</summary>
        public Card AddScanBoard(string portName, byte senderIndex, byte portIndex, ushort scanBoardIndex)
        {
            AddSender(portName, senderIndex);
            Card card = new Card();
            _scanBoards[portName + "|" + senderIndex + "|" + portIndex + "|" + scanBoardIndex] = card;
            return card;
        }

        public void SendRequestReadData(PackageRequestReadData request)
        {
            Send(request);
        }

        public void SendRequestWriteData(PackageRequestWriteData request)
        {
            Send(request);
        }

        public void SendRequestReadFile(PackageRequestReadFile request)
        {
            Send(request);
        }

        public void SendRequestWriteFile(PackageRequestWriteFile request)
        {
            Send(request);
        }

        private void Send(PackageBase request)
        {
            _queue.Enqueue(request);
            if (_isWorking)
            {
                return;
            }
            _isWorking = true;
            try
            {
                while (_queue.Count > 0)
                {
                    Work(_queue.Dequeue());
                }
            }
            finally
            {
                _isWorking = false;
                _queue.Clear();
            }
        }

        private void Work(PackageBase request)
        {
            if (request.BeginRequestEvent != null)
            {
                request.BeginRequestEvent(this, new BeginPackageRequestEventArgs(request));
            }
            PackageRequestWriteFile writeFile = request as PackageRequestWriteFile;
            List<Card> cards = FindCards(request);
            request.PackResult = writeFile == null || File.Exists(writeFile.FileName) ? PackageResults.Success : PackageResults.Failed;
            request.CommResult = request.PackResult == PackageResults.Success && cards.Count > 0 ? CommResults.Ok : CommResults.Timeout;
            request.AckCode = 0;
            if (request.CommResult == CommResults.Ok)
            {
                if (writeFile != null)
                {
                    byte[] data = File.ReadAllBytes(writeFile.FileName);
                    cards.ForEach(card => card.Write(request.RegAddr, data));
                }
                else if (request is PackageRequestWriteData writeData)
                {
                    cards.ForEach(card => card.Write(request.RegAddr, writeData.Data));
                }
                else if (request is PackageRequestReadData readData)
                {
                    readData.Data = cards[0].Read(request.RegAddr, readData.DataLength);
                }
                else if (request is PackageRequestReadFile readFile)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(readFile.LocalFilePath));
                    File.WriteAllBytes(readFile.LocalFilePath, cards[0].Read(request.RegAddr, readFile.Length));
                }
            }
            if (request.CompleteRequestEvent != null)
            {
                request.CompleteRequestEvent(this, new CompletePackageRequestEventArgs(request));
            }
        }

        /// <summary>The sending card itself, the one receiving card named, or with the broadcast
        /// address every receiving card on the output port.</summary>
        private List<Card> FindCards(PackageBase request)
        {
            List<Card> cards = new List<Card>();
            string senderKey = request.PortName + "|" + request.DesAddr;
            if (request.IsToSender)
            {
                if (_senders.ContainsKey(senderKey))
                {
                    cards.Add(_senders[senderKey]);
                }
                return cards;
            }
            string portKey = senderKey + "|" + request.PortAddr + "|";
            foreach (KeyValuePair<string, Card> scanBoard in _scanBoards)
            {
                if (scanBoard.Key == portKey + request.ScanBoardAddr ||
                    (request.ScanBoardAddr == SystemAddress.SCANBOARD_BROADCAST_ADDRESS && scanBoard.Key.StartsWith(portKey)))
                {
                    cards.Add(scanBoard.Value);
                }
            }
            return cards;
        }
    }
}
