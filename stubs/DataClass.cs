// Stand-in for the outside SDK's screen layout (Nova.LCT.GigabitSystem.DataClass and
// ...SupperDisplayConstruct): the display's screens per port name, and sender backups.
using System;
using System.Collections.Generic;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.SupperDisplayConstruct;

namespace Nova.LCT.GigabitSystem.SupperDisplayConstruct
{
    public interface ILEDDisplayInfo
    {
        void GetScreenPortAddrInfo(out List<ScreenPortAddrInfo> portAddrInfoList);
    }

    /// <summary>A screen given by the sender output ports it uses, in the order given.</summary>
    public class SimpleLEDDisplayInfo : ILEDDisplayInfo
    {
        private readonly List<ScreenPortAddrInfo> _portAddrInfoList;

        public SimpleLEDDisplayInfo(List<ScreenPortAddrInfo> portAddrInfoList)
        {
            _portAddrInfoList = portAddrInfoList;
        }

        public void GetScreenPortAddrInfo(out List<ScreenPortAddrInfo> portAddrInfoList)
        {
            portAddrInfoList = _portAddrInfoList;
        }
    }
}

namespace Nova.LCT.GigabitSystem.DataClass
{
    /// <summary>The screens of a display, per port name.</summary>
    public class PhysicalDisplayInfo
    {
        public Dictionary<string, List<ILEDDisplayInfo>> LedInfoDic { get; } =
            new Dictionary<string, List<ILEDDisplayInfo>>();
    }

    /// <summary>A backup sender and output port that shadows a master sender and port.</summary>
    public class SenderRedundancyInfo : ICloneable
    {
        public byte MasterSenderIndex { get; set; }
        public byte MasterPortIndex { get; set; }
        public byte SlaveSenderIndex { get; set; }
        public byte SlavePortIndex { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
