using System;
using System.Collections;
using System.Collections.Generic;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.DataClass;
using Nova.LCT.GigabitSystem.SupperDisplayConstruct;
using Nova.LCT.Message.Client;
using Nova.Message.Common;
using Xunit;

// The tests share the ConstValue.TEMP_* files, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GammaCoreProcess.Tests
{
    /// <summary>
    /// Passes every request on to the stand-in server and keeps it, in the order sent. Alter, when
    /// set, changes a done request before its complete handler sees it.
    /// </summary>
    internal class RecordingServer : ILCTServerBaseProxy
    {
        public readonly LCTServerStandIn Inner = new LCTServerStandIn();
        public readonly List<PackageBase> Requests = new List<PackageBase>();
        public Action<PackageBase> Alter;

        public ICollection EquipmentTable
        {
            get { return Inner.EquipmentTable; }
        }

        public void SendRequestReadData(PackageRequestReadData request)
        {
            Inner.SendRequestReadData(Keep(request));
        }

        public void SendRequestWriteData(PackageRequestWriteData request)
        {
            Inner.SendRequestWriteData(Keep(request));
        }

        public void SendRequestReadFile(PackageRequestReadFile request)
        {
            Inner.SendRequestReadFile(Keep(request));
        }

        public void SendRequestWriteFile(PackageRequestWriteFile request)
        {
            Inner.SendRequestWriteFile(Keep(request));
        }

        private T Keep<T>(T request) where T : PackageBase
        {
            Requests.Add(request);
            CompletePackageRequestEventHandler complete = request.CompleteRequestEvent;
            request.CompleteRequestEvent = (sender, e) =>
            {
                if (Alter != null)
                {
                    Alter(request);
                }
                if (complete != null)
                {
                    complete(sender, e);
                }
            };
            return request;
        }
    }

    /// <summary>
    /// A screen of two port entries on sending card 0 (output ports 0 and 1; two receiving cards
    /// on port 0, one on port 1), with sending card 1's port 0 as the backup of card 0's port 0.
    /// </summary>
    internal class TestScreen
    {
        public const string Port = "COM3";
        public readonly RecordingServer Server = new RecordingServer();
        public readonly PhysicalDisplayInfo Display = new PhysicalDisplayInfo();
        public readonly List<ScreenPortAddrInfo> Entries = new List<ScreenPortAddrInfo>
        {
            new ScreenPortAddrInfo { SenderIndex = 0, PortIndex = 0 },
            new ScreenPortAddrInfo { SenderIndex = 0, PortIndex = 1 }
        };
        public readonly Dictionary<string, List<SenderRedundancyInfo>> Backups = new Dictionary<string, List<SenderRedundancyInfo>>
        {
            { Port, new List<SenderRedundancyInfo> { new SenderRedundancyInfo { MasterSenderIndex = 0, MasterPortIndex = 0, SlaveSenderIndex = 1, SlavePortIndex = 0 } } }
        };
        public readonly List<LCTServerStandIn.Card> ScanBoards = new List<LCTServerStandIn.Card>();

        public TestScreen(bool withCards = true)
        {
            Display.LedInfoDic[Port] = new List<ILEDDisplayInfo> { new SimpleLEDDisplayInfo(Entries) };
            if (withCards)
            {
                ScanBoards.Add(Server.Inner.AddScanBoard(Port, 0, 0, 0));
                ScanBoards.Add(Server.Inner.AddScanBoard(Port, 0, 0, 1));
                ScanBoards.Add(Server.Inner.AddScanBoard(Port, 0, 1, 0));
                ScanBoards.Add(Server.Inner.AddScanBoard(Port, 1, 0, 0));
            }
        }

        public LCTServerStandIn.Card[] Senders
        {
            get { return new[] { Server.Inner.AddSender(Port, 0), Server.Inner.AddSender(Port, 1) }; }
        }

        public GammaSend Sender()
        {
            return new GammaSend(Server, Display, Backups);
        }
    }
}
