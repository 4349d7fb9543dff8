/*
 * Pushes gamma correction tables, gamma values and low-grey slope coefficients to the sender and
 * receiving cards of a configured display. It does this through a server proxy that accepts
 * file-write and data-write request packages built by TGProtocolParser. The constructor turns the
 * per-port redundancy list into a lookup keyed by master sender and port. Each public send method
 * flattens the display configuration into per-port address entries and walks them, sending to any
 * redundant slave address first and then to the main address. Every request carries the same begin
 * and completion callbacks; the completion callback clears a shared success flag on a failed
 * reply, and the public loops check that flag before each entry. Exceptions inside a public send
 * are logged and turned into a false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nova.LCT.GigabitSystem.Common;
using log4net;
using Nova.Message.Common;
using Nova.LCT.GigabitSystem.DataClass;
using System.Reflection;
using Nova.Equipment.Protocol.TGProtocol;
using Nova.IO.Port;

using Nova.LCT.Message.Client;

namespace GammaCoreProcess
{
    /// <summary>
    /// One instance keeps one display configuration and one redundancy lookup. The lookup is built
    /// only in the constructor, so later changes to the redundancy list passed in are not seen. The
    /// display configuration is re-read on every public send, so changes to that object are picked
    /// up.
    /// </summary>
    public class GammaSend
    {
        /// <summary>
        /// Evaluates to "DispalyAdjustment#SetGammaTable#End". Static initialisers run before any
        /// instance exists, so both static parts are set by then. SendGamma puts this tag only on
        /// the gamma-value request that closes each main-address entry, and BeginRequest and
        /// CompleteRequest print it in their log lines for those requests.
        /// </summary>
        private readonly string _sendGammaTableEndTag =
            _frmTag + _commonProtocalTagSeperate.ToString() + "SetGammaTable" + _commonProtocalTagSeperate.ToString() +
            "End";

        /// <summary>
        /// Logger named after this class; every progress, warning and error message in the file
        /// goes through it.
        /// </summary>
        private readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Read only by the initialiser of _sendGammaTableEndTag above; changing it after instances
        /// exist does not alter tags already built.
        /// </summary>
        private static string _frmTag = "DispalyAdjustment";

        /// <summary>
        /// Separator placed between the parts of the end tag; like _frmTag, it is only read when an
        /// instance is constructed.
        /// </summary>
        private static char _commonProtocalTagSeperate = '#';

        /// <summary>
        /// Separator used by GetRedundancyAddStr when it builds the sender-and-port lookup key.
        /// </summary>
        private static readonly char SCANBORDADDR_SEPERATE = '-';

        /// <summary>
        /// Target of every request package. If it is null or its EquipmentTable is empty, all three
        /// public sends return false before sending anything.
        /// </summary>
        private readonly Nova.LCT.Message.Client.ILCTServerBaseProxy _serverProxy;

        /// <summary>
        /// Display configuration that is flattened into port address entries on each public send.
        /// If it is null, those sends return false.
        /// </summary>
        private readonly PhysicalDisplayInfo _physicalDisplayInfo;

        /// <summary>
        /// Caller's map from communication port name to redundancy pairs. It is read only once,
        /// when the lookup below is built.
        /// </summary>
        private readonly Dictionary<string, List<SenderRedundancyInfo>> _curSenderRedundancyDic;

        /// <summary>
        /// Port name mapped to a key made from master sender index and master port index, which
        /// points to the matching redundancy entry. The public sends read it without taking the
        /// lock, and it is never null once the constructor has finished.
        /// </summary>
        private Dictionary<string, Dictionary<string, SenderRedundancyInfo>> _redundancyInfoDicDic;

        /// <summary>
        /// Guards creation, clearing and filling of _redundancyInfoDicDic while the lookup is being
        /// built; the send loops do not take it.
        /// </summary>
        private readonly object _redundancyInfoObj = new object();

        /// <summary>
        /// Starts true and is set false only by CompleteRequest when a reply reports failure.
        /// Nothing in this class sets it back to true, so once a failure is recorded every later
        /// public send on this instance returns false at its first entry.
        /// </summary>
        private bool sendGammaOK = true;

        /// <summary>
        /// Stores the three dependencies as given (no null checks) and then builds the redundancy
        /// lookup. Any exception from that build, such as a duplicate master address on one port,
        /// comes out of the constructor.
        /// </summary>
        public GammaSend(Nova.LCT.Message.Client.ILCTServerBaseProxy _serverProxy, PhysicalDisplayInfo _physicalDisplayInfo
            , Dictionary<string, List<SenderRedundancyInfo>> _curSenderRedundancyDic)
        {
            this._serverProxy = _serverProxy;
            this._physicalDisplayInfo = _physicalDisplayInfo;
            this._curSenderRedundancyDic = _curSenderRedundancyDic;
            // Must run before any public send, because the send loops index _redundancyInfoDicDic
            // directly and would fail on a null map.
            GetSenderRedundancyInfoDic();
        }


        /// <summary>
        /// Rebuilds _redundancyInfoDicDic from _curSenderRedundancyDic. For each port with at least
        /// one redundancy pair, it adds an inner map keyed by the master sender/port key and
        /// holding the result of each pair's Clone().
        /// </summary>
        private void GetSenderRedundancyInfoDic()
        {
            lock (_redundancyInfoObj)
            {
                // On the first call the map is created. On any later call it is emptied, so stale
                // ports do not survive a rebuild.
                if (_redundancyInfoDicDic == null)
                {
                    _redundancyInfoDicDic = new Dictionary<string, Dictionary<string, SenderRedundancyInfo>>();
                }
                else
                {
                    _redundancyInfoDicDic.Clear();
                }
            }
            // A null or empty source leaves the lookup empty; every ContainsKey(port) check in the
            // sends then misses and only main addresses receive data.
            if (_curSenderRedundancyDic != null && _curSenderRedundancyDic.Count > 0)
            {
                string addStr = "";
                foreach (string portName in _curSenderRedundancyDic.Keys)
                {
                    // Ports whose list is null or empty get no inner map at all, which is what
                    // makes the sends skip the slave path for them.
                    if (_curSenderRedundancyDic[portName] != null && _curSenderRedundancyDic[portName].Count > 0)
                    {
                        lock (_redundancyInfoObj)
                        {
                            _redundancyInfoDicDic.Add(portName, new Dictionary<string, SenderRedundancyInfo>());
                        }
                        for (int i = 0; i < _curSenderRedundancyDic[portName].Count; i++)
                        {
                            // Example: a pair whose master is sender 2, port 0 is stored under
                            // "2-0-". The send loops build the same string from a main entry's
                            // SenderIndex and PortIndex to find it.
                            addStr = GetRedundancyAddStr(_curSenderRedundancyDic[portName][i].MasterSenderIndex,
                                _curSenderRedundancyDic[portName][i].MasterPortIndex);

                            lock (_redundancyInfoObj)
                            {
                                // Dictionary.Add throws ArgumentException if two pairs on one port
                                // share the same master sender and port. It stores the Clone()
                                // result rather than the caller's entry object.
                                _redundancyInfoDicDic[portName].Add(addStr,
                                    (SenderRedundancyInfo) _curSenderRedundancyDic[portName][i].Clone());
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds the lookup key as sender index, separator, port index, separator; for example,
        /// sender 1 and port 3 give "1-3-". Both the build and the lookups must go through this
        /// helper so the trailing separator matches on each side.
        /// </summary>
        private static string GetRedundancyAddStr(int sendIndex, int portIndex)
        {
            return sendIndex.ToString() + SCANBORDADDR_SEPERATE.ToString() + portIndex.ToString() +
                   SCANBORDADDR_SEPERATE.ToString();
        }

        /// <summary>
        /// Sends the gamma tables that hdMode selects, plus the gamma value sendData, to every
        /// address entry of the display, with slave addresses served before their master. HD12 and
        /// HD10 address sender cards only. SCAN10 and SCAN address a sender card's port and
        /// broadcast to its receiving cards. _IsOpen22Bit is passed to the scan table builders and,
        /// in SCAN mode, also adds the extended tables. Any other hdMode value sends nothing and
        /// still returns true.
        /// </summary>
        public bool SendGamma(HDEnableMode hdMode, bool _IsOpen22Bit = false, byte sendData = 0x00)
        {
            try
            {
                // Checks happen in this order: server first, then display configuration. Each
                // failure logs a warning and returns false before any request is built.
                if (!DetectServerWhenSetInfo())
                {
                    logger.WarnFormat("发送gamma.服务不存在");
                    return false;
                }
                if (_physicalDisplayInfo == null)
                {
                    logger.WarnFormat("发送gamma.配屏信息为空");
                    return false;
                }
                // Ports without usable address entries are already dropped here, so the loop below
                // only visits ports with at least one entry.
                Dictionary<string, List<ScreenPortAddrInfo>> screenPortAddrDic =
                    GetAllScreenPortAddrDic(_physicalDisplayInfo);
                logger.InfoFormat("开始发送gamma.源位深【{0}】;22bit开关【{1}】;gamma值【{2}】", hdMode.ToString(), _IsOpen22Bit, sendData);
                // Per-port set of sender indices whose sender-level tables have already gone out
                // during this call. It is rebuilt on every call, so a new SendGamma sends the
                // tables again. Slave and main sender indices share the set, so a sender index
                // seen first as a slave is not sent its tables again as a main sender.
                Dictionary<string, List<int>> sentSenderDic = new Dictionary<string, List<int>>();
                foreach (var port in screenPortAddrDic.Keys)
                {
                    if (!sentSenderDic.ContainsKey(port))
                    {
                        sentSenderDic.Add(port, new List<int>());
                    }
                    for (int i = 0; i < screenPortAddrDic[port].Count; i++)
                    {
                        // The flag is checked before each address entry. A failure reported
                        // through CompleteRequest is therefore only acted on at the next entry,
                        // and requests already issued are not withdrawn.
                        if (!sendGammaOK)
                        {
                            logger.WarnFormat("发送gamma.出现失败返回");
                            return false;
                        }
                        logger.InfoFormat("发送gamma.通讯口【{0}】;",port);
                        // The slave lookup uses the main entry's own sender and port. With no
                        // redundancy entry for this port or key, the entry goes straight to the
                        // main-address block below.
                        if (_redundancyInfoDicDic.ContainsKey(port))
                        {
                            string addStr = GetRedundancyAddStr(screenPortAddrDic[port][i].SenderIndex, screenPortAddrDic[port][i].PortIndex);
                            if (_redundancyInfoDicDic[port].ContainsKey(addStr))
                            {
                                logger.InfoFormat("发送gamma.冗余网口【{0}】源位深【{1}】;", addStr, hdMode.ToString());
                                // Sender-level 12-bit mode: the three colour tables go to the
                                // slave sender card, not to a port, so they are sent once per
                                // slave sender index.
                                if (hdMode == HDEnableMode.HD12)
                                {
                                    // Example: two entries on sender 0, ports 0 and 1, both
                                    // redundant to slave sender 1. The tables go to sender 1 for
                                    // the first entry only. The gamma value below is still sent
                                    // for both entries.
                                    if (!sentSenderDic[port].Contains(_redundancyInfoDicDic[port][addStr].SlaveSenderIndex))
                                    {
                                        sentSenderDic[port].Add(_redundancyInfoDicDic[port][addStr].SlaveSenderIndex);
                                        Send12BitRedGamma(port,
                                            _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                            ConstValue.TEMP_12BITGAMMA_FILE, BeginRequest, CompleteRequest);
                                        Send12BitGreenGamma(port,
                                            _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                            ConstValue.TEMP_GREEN_12BITGAMMA_FILE, BeginRequest, CompleteRequest);
                                        Send12BitBlueGamma(port,
                                            _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                            ConstValue.TEMP_BLUE_12BITGAMMA_FILE, BeginRequest, CompleteRequest);
                                    }

                                    // The slave gamma value uses the default tag. Only the
                                    // main-address value carries the end tag.
                                    SendSender12bitGammaValue(port, _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                        sendData, BeginRequest, CompleteRequest);
                                }
                                else if (hdMode == HDEnableMode.HD10)
                                {
                                    // Same once-per-sender rule as the 12-bit branch, but using
                                    // the 10-bit sender tables and the 10-bit gamma-value request.
                                    if (!sentSenderDic[port].Contains(_redundancyInfoDicDic[port][addStr].SlaveSenderIndex))
                                    {
                                        sentSenderDic[port].Add(_redundancyInfoDicDic[port][addStr].SlaveSenderIndex);
                                        Send10BitRedGamma(port,
                                            _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                            ConstValue.TEMP_10BITGAMMA_FILE, BeginRequest, CompleteRequest);
                                        Send10BitGreenGamma(port,
                                            _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                            ConstValue.TEMP_GREEN_10BITGAMMA_FILE, BeginRequest, CompleteRequest);
                                        Send10BitBlueGamma(port,
                                            _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                            ConstValue.TEMP_BLUE_10BITGAMMA_FILE, BeginRequest, CompleteRequest);
                                    }

                                    SendSender10bitGammaValue(port, _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                        sendData, BeginRequest, CompleteRequest);
                                }
                                else if (hdMode == HDEnableMode.SCAN10)
                                {
                                    // Scan-level tables target a slave sender and slave port pair.
                                    // No per-sender deduplication applies here, so every matching
                                    // entry sends all three tables and the value again.
                                    Send10BitScanRedGamma(port,
                                        _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                        _redundancyInfoDicDic[port][addStr].SlavePortIndex,
                                        ConstValue.TEMP_10BITGAMMA_FILE, BeginRequest, CompleteRequest, _IsOpen22Bit);
                                    Send10BitScanGreenGamma(port,
                                        _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                        _redundancyInfoDicDic[port][addStr].SlavePortIndex,
                                        ConstValue.TEMP_GREEN_10BITGAMMA_FILE, BeginRequest, CompleteRequest, _IsOpen22Bit);
                                    Send10BitScanBlueGamma(port,
                                        _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                        _redundancyInfoDicDic[port][addStr].SlavePortIndex,
                                        ConstValue.TEMP_BLUE_10BITGAMMA_FILE, BeginRequest, CompleteRequest, _IsOpen22Bit);
                                    SendScanGammaValue(port, _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                        _redundancyInfoDicDic[port][addStr].SlavePortIndex, sendData, BeginRequest, CompleteRequest);
                                }
                                else if (hdMode == HDEnableMode.SCAN)
                                {
                                    // Ordinary scan tables go in red, green, blue order, followed
                                    // by the optional extended tables and then the gamma value.
                                    SendScanRedGamma(port, _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                        _redundancyInfoDicDic[port][addStr].SlavePortIndex,
                                        ConstValue.TEMP_GAMMA_FILE, BeginRequest, CompleteRequest, _IsOpen22Bit);
                                    SendScanGreenGamma(port, _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                        _redundancyInfoDicDic[port][addStr].SlavePortIndex,
                                        ConstValue.TEMP_GREEN_GAMMA_FILE, BeginRequest, CompleteRequest, _IsOpen22Bit);
                                    SendScanBlueGamma(port, _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                        _redundancyInfoDicDic[port][addStr].SlavePortIndex,
                                        ConstValue.TEMP_BLUE_GAMMA_FILE, BeginRequest, CompleteRequest, _IsOpen22Bit);
                                    // Extended tables are sent only when the 22-bit switch is on.
                                    // The same flag is also handed to each table builder.
                                    if (_IsOpen22Bit)
                                    {
                                        SendScanExtendRedGamma(port, _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                            _redundancyInfoDicDic[port][addStr].SlavePortIndex,
                                            ConstValue.TEMP_EXTEND_GAMMA_FILE, BeginRequest, CompleteRequest, _IsOpen22Bit);
                                        SendScanExtendGreenGamma(port,
                                            _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                            _redundancyInfoDicDic[port][addStr].SlavePortIndex,
                                            ConstValue.TEMP_EXTEND_GREEN_GAMMA_FILE, BeginRequest, CompleteRequest, _IsOpen22Bit);
                                        SendScanExtendBlueGamma(port,
                                            _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                            _redundancyInfoDicDic[port][addStr].SlavePortIndex,
                                            ConstValue.TEMP_EXTEND_BLUE_GAMMA_FILE, BeginRequest, CompleteRequest, _IsOpen22Bit);
                                    }
                                    SendScanGammaValue(port, _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                        _redundancyInfoDicDic[port][addStr].SlavePortIndex, sendData, BeginRequest, CompleteRequest);
                                }
                            }
                        }
                        // The main address is served for every entry whether or not a slave was
                        // found, so a redundant pair receives the data twice, once on each side.
                        logger.InfoFormat("发送gamma.主网口【{0}】源位深【{1}】;", port, hdMode.ToString());
                        if (hdMode == HDEnableMode.HD12)
                        {
                            // Main sender indices go into the same per-port set as slave indices,
                            // so a sender already reached as a slave is not sent its tables again
                            // here.
                            if (!sentSenderDic[port].Contains(screenPortAddrDic[port][i].SenderIndex))
                            {
                                sentSenderDic[port].Add(screenPortAddrDic[port][i].SenderIndex);
                                Send12BitRedGamma(port, screenPortAddrDic[port][i].SenderIndex,
                                    ConstValue.TEMP_12BITGAMMA_FILE, BeginRequest, CompleteRequest);
                                Send12BitGreenGamma(port, screenPortAddrDic[port][i].SenderIndex,
                                    ConstValue.TEMP_GREEN_12BITGAMMA_FILE, BeginRequest, CompleteRequest);
                                Send12BitBlueGamma(port, screenPortAddrDic[port][i].SenderIndex,
                                    ConstValue.TEMP_BLUE_12BITGAMMA_FILE, BeginRequest, CompleteRequest);
                            }
                            // This value request closes the main entry and carries
                            // _sendGammaTableEndTag instead of the method-name default.
                            SendSender12bitGammaValue(port, screenPortAddrDic[port][i].SenderIndex, sendData,
                                BeginRequest, CompleteRequest, _sendGammaTableEndTag);
                        }
                        else if (hdMode == HDEnableMode.HD10)
                        {
                            if (!sentSenderDic[port].Contains(screenPortAddrDic[port][i].SenderIndex))
                            {
                                sentSenderDic[port].Add(screenPortAddrDic[port][i].SenderIndex);
                                Send10BitRedGamma(port, screenPortAddrDic[port][i].SenderIndex,
                                    ConstValue.TEMP_10BITGAMMA_FILE, BeginRequest, CompleteRequest);
                                Send10BitGreenGamma(port, screenPortAddrDic[port][i].SenderIndex,
                                    ConstValue.TEMP_GREEN_10BITGAMMA_FILE, BeginRequest, CompleteRequest);
                                Send10BitBlueGamma(port, screenPortAddrDic[port][i].SenderIndex,
                                    ConstValue.TEMP_BLUE_10BITGAMMA_FILE, BeginRequest, CompleteRequest);
                            }

                            SendSender10bitGammaValue(port, screenPortAddrDic[port][i].SenderIndex, sendData, BeginRequest,
                                CompleteRequest, _sendGammaTableEndTag);
                        }
                        else if (hdMode == HDEnableMode.SCAN10)
                        {
                            // SCAN10 sends the 10-bit receiving-card tables for this main sender
                            // and port and then the value with the end tag. Unlike SCAN, it has no
                            // extended tables.
                            Send10BitScanRedGamma(port, screenPortAddrDic[port][i].SenderIndex,
                                screenPortAddrDic[port][i].PortIndex, ConstValue.TEMP_10BITGAMMA_FILE, BeginRequest,
                                CompleteRequest, _IsOpen22Bit);
                            Send10BitScanGreenGamma(port, screenPortAddrDic[port][i].SenderIndex,
                                screenPortAddrDic[port][i].PortIndex, ConstValue.TEMP_GREEN_10BITGAMMA_FILE, BeginRequest,
                                CompleteRequest, _IsOpen22Bit);
                            Send10BitScanBlueGamma(port, screenPortAddrDic[port][i].SenderIndex,
                                screenPortAddrDic[port][i].PortIndex, ConstValue.TEMP_BLUE_10BITGAMMA_FILE, BeginRequest,
                                CompleteRequest, _IsOpen22Bit);
                            SendScanGammaValue(port, screenPortAddrDic[port][i].SenderIndex,
                                screenPortAddrDic[port][i].PortIndex, sendData, BeginRequest, CompleteRequest,
                                _sendGammaTableEndTag);
                        }
                        else if (hdMode == HDEnableMode.SCAN)
                        {
                            // SCAN sends the ordinary receiving-card tables for this main sender
                            // and port. With the 22-bit switch on, the extended tables follow
                            // before the closing value.
                            SendScanRedGamma(port, screenPortAddrDic[port][i].SenderIndex, screenPortAddrDic[port][i].PortIndex,
                                ConstValue.TEMP_GAMMA_FILE, BeginRequest, CompleteRequest, _IsOpen22Bit);
                            SendScanGreenGamma(port, screenPortAddrDic[port][i].SenderIndex, screenPortAddrDic[port][i].PortIndex,
                                ConstValue.TEMP_GREEN_GAMMA_FILE, BeginRequest, CompleteRequest, _IsOpen22Bit);
                            SendScanBlueGamma(port, screenPortAddrDic[port][i].SenderIndex, screenPortAddrDic[port][i].PortIndex,
                                ConstValue.TEMP_BLUE_GAMMA_FILE, BeginRequest, CompleteRequest, _IsOpen22Bit);
                            if (_IsOpen22Bit)
                            {
                                SendScanExtendRedGamma(port, screenPortAddrDic[port][i].SenderIndex,
                                    screenPortAddrDic[port][i].PortIndex,
                                    ConstValue.TEMP_EXTEND_GAMMA_FILE, BeginRequest, CompleteRequest, _IsOpen22Bit);
                                SendScanExtendGreenGamma(port, screenPortAddrDic[port][i].SenderIndex,
                                    screenPortAddrDic[port][i].PortIndex, ConstValue.TEMP_EXTEND_GREEN_GAMMA_FILE,
                                    BeginRequest, CompleteRequest, _IsOpen22Bit);
                                SendScanExtendBlueGamma(port, screenPortAddrDic[port][i].SenderIndex,
                                    screenPortAddrDic[port][i].PortIndex, ConstValue.TEMP_EXTEND_BLUE_GAMMA_FILE,
                                    BeginRequest, CompleteRequest, _IsOpen22Bit);
                            }
                            SendScanGammaValue(port, screenPortAddrDic[port][i].SenderIndex,
                                screenPortAddrDic[port][i].PortIndex, sendData, BeginRequest, CompleteRequest,
                                _sendGammaTableEndTag);
                        }
                    }
                }
                // True means the flag was still set at every per-entry check. A failure reported
                // after the last check does not change this result.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a missing key or a null member met while looping, is
                // logged with its stack and reported as false.
                logger.Error("发送Gamma异常", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the proxy exists and lists at least one piece of equipment; that
        /// count is the only sign of a reachable server this class uses.
        /// </summary>
        private bool DetectServerWhenSetInfo()
        {
            if (_serverProxy == null)
            {
                return false;
            }

            if (_serverProxy.EquipmentTable.Count <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the low-grey slope coefficient sendData to every address entry, slave address
        /// first. isxbitOpen picks between the two low-grey request builders in
        /// SendScanLowGreyPull. Unlike SendGamma, it does not use the end tag and does not
        /// deduplicate by sender.
        /// </summary>
        public bool SendLowGreyPull(byte sendData, bool isxbitOpen)
        {
            try
            {
                if (!DetectServerWhenSetInfo())
                {
                    logger.WarnFormat("低灰斜率系数下发.服务不存在");
                    return false;
                }

                if (_physicalDisplayInfo == null)
                {
                    logger.WarnFormat("低灰斜率系数下发.配屏信息为空");
                    return false;
                }

                Dictionary<string, List<ScreenPortAddrInfo>> screenPortAddrDic =
                    GetAllScreenPortAddrDic(_physicalDisplayInfo);
                foreach (var port in screenPortAddrDic.Keys)
                {
                    for (int i = 0; i < screenPortAddrDic[port].Count; i++)
                    {
                        // Same stop rule as SendGamma: a failure recorded by CompleteRequest ends
                        // the loop at the next entry with a false result.
                        if (!sendGammaOK)
                        {
                            logger.WarnFormat("发送低灰斜率系数.出现失败返回");
                            return false;
                        }
                        logger.InfoFormat("发送低灰斜率系数.通讯口【{0}】;", port);
                        // Slave lookup by the main entry's sender and port key, exactly as in
                        // SendGamma.
                        if (_redundancyInfoDicDic.ContainsKey(port))
                        {
                            string addStr = GetRedundancyAddStr(screenPortAddrDic[port][i].SenderIndex,
                                screenPortAddrDic[port][i].PortIndex);
                            if (_redundancyInfoDicDic[port].ContainsKey(addStr))
                            {
                                {
                                    logger.InfoFormat("发送冗余网口低灰斜率系数", sendData);
                                    // Sends to the slave sender and slave port, broadcast to that
                                    // port's receiving cards.
                                    SendScanLowGreyPull(port,
                                        _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                        _redundancyInfoDicDic[port][addStr].SlavePortIndex, isxbitOpen, sendData, BeginRequest,
                                        CompleteRequest);

                                }
                            }
                        }
                        logger.InfoFormat("发送主网口低灰斜率系数", sendData);
                        {
                            // The main address always follows, whether or not a slave was served.
                            SendScanLowGreyPull(port,
                                screenPortAddrDic[port][i].SenderIndex,
                                screenPortAddrDic[port][i].PortIndex, isxbitOpen, sendData, BeginRequest, CompleteRequest);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("发送低灰斜率系数异常", ex);
                return false;
            }
        }

        /// <summary>
        /// Sends only the scan-level gamma value sendData to every address entry, slave first, with
        /// no tables and no end tag. The guards and the stop-on-failure rule are the same as in the
        /// other public sends.
        /// </summary>
        public bool SendGammaValue(byte sendData)
        {
            try
            {
                if (!DetectServerWhenSetInfo())
                {
                    logger.WarnFormat("发送Gamma值.服务不存在");
                    return false;
                }

                if (_physicalDisplayInfo == null)
                {
                    logger.WarnFormat("发送Gamma值.配屏信息为空");
                    return false;
                }

                Dictionary<string, List<ScreenPortAddrInfo>> screenPortAddrDic =
                    GetAllScreenPortAddrDic(_physicalDisplayInfo);
                foreach (var port in screenPortAddrDic.Keys)
                {
                    for (int i = 0; i < screenPortAddrDic[port].Count; i++)
                    {
                        if (!sendGammaOK)
                        {
                            logger.WarnFormat("发送Gamma值.出现失败返回");
                            return false;
                        }

                        logger.InfoFormat("发送Gamma值.通讯口【{0}】;", port);
                        if (_redundancyInfoDicDic.ContainsKey(port))
                        {
                            string addStr = GetRedundancyAddStr(screenPortAddrDic[port][i].SenderIndex,
                                screenPortAddrDic[port][i].PortIndex);
                            if (_redundancyInfoDicDic[port].ContainsKey(addStr))
                            {
                                {
                                    logger.InfoFormat("发送冗余Gamma值", sendData);
                                    // SendScanGammaValue takes an int, and the byte sendData
                                    // widens to it without loss.
                                    SendScanGammaValue(port,
                                        _redundancyInfoDicDic[port][addStr].SlaveSenderIndex,
                                        _redundancyInfoDicDic[port][addStr].SlavePortIndex, sendData, BeginRequest,
                                        CompleteRequest);

                                }
                            }
                        }
                        logger.InfoFormat("发送主网口Gamma值", sendData);
                        {
                            // Main sender and port receive the same value after any slave.
                            SendScanGammaValue(port,
                                screenPortAddrDic[port][i].SenderIndex,
                                screenPortAddrDic[port][i].PortIndex, sendData, BeginRequest, CompleteRequest);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("Gamma值异常", ex);
                return false;
            }
        }

        /// <summary>
        /// Flattens the display configuration into a map from port name to all ScreenPortAddrInfo
        /// entries reported by that port's LED items, in list order. Ports that end up with no
        /// entries are left out, so callers never meet an empty list.
        /// </summary>
        private Dictionary<string, List<ScreenPortAddrInfo>> GetAllScreenPortAddrDic(PhysicalDisplayInfo physicalDisplayInfo)
        {
            Dictionary<string, List<ScreenPortAddrInfo>> screenPortAddrDic =
                new Dictionary<string, List<ScreenPortAddrInfo>>();
            List<ScreenPortAddrInfo> portAddrInfoList = null;
            // A null configuration gives an empty map. The public sends check for null before
            // calling, so this path only matters for other callers.
            if (physicalDisplayInfo == null)
            {
                return screenPortAddrDic;
            }

            foreach (var port in physicalDisplayInfo.LedInfoDic.Keys)
            {
                // Ports whose LED list is null are never added to the map.
                if (physicalDisplayInfo.LedInfoDic[port] != null)
                {
                    screenPortAddrDic.Add(port, new List<ScreenPortAddrInfo>());
                    for (int i = 0; i < physicalDisplayInfo.LedInfoDic[port].Count; i++)
                    {
                        if (physicalDisplayInfo.LedInfoDic[port][i] != null)
                        {
                            // portAddrInfoList is reused across items but is reassigned by each
                            // out call, so an earlier item's list is not added twice. Null items
                            // are skipped.
                            physicalDisplayInfo.LedInfoDic[port][i].GetScreenPortAddrInfo(out portAddrInfoList);
                            if (portAddrInfoList != null && portAddrInfoList.Count != 0)
                            {
                                screenPortAddrDic[port].AddRange(portAddrInfoList);
                            }
                        }
                    }
                    // Example: a port whose two LED items both report empty lists is added and
                    // then removed here, so no send loop visits it.
                    if (screenPortAddrDic[port].Count <= 0)
                    {
                        screenPortAddrDic.Remove(port);
                    }
                }
            }
            return screenPortAddrDic;
        }

        #region "外部事件"

        /// <summary>
        /// Begin callback attached to every request. It only logs the request's tag, port name,
        /// sender address, port address and scan board address.
        /// </summary>
        private void BeginRequest(object sender, BeginPackageRequestEventArgs e)
        {
            logger.InfoFormat("开始发送Gamma：TAG【{0}】通讯口【{1}】发送卡【{2}】网口【{3}】接收卡【{4}】", 
                e.Request.Tag, e.Request.PortName,e.Request.DesAddr,e.Request.PortAddr,e.Request.ScanBoardAddr);
        }


        /// <summary>
        /// Completion callback attached to every request; this is the only place that records a
        /// failure for the send loops to see.
        /// </summary>
        private void CompleteRequest(object sender, CompletePackageRequestEventArgs e)
        {
            try
            {
                // A request counts as failed if packaging did not succeed, communication did not
                // return Ok, or the device acknowledgement code is non-zero. All three must be
                // good for success.
                if (e.Request.PackResult != PackageResults.Success ||
                    e.Request.CommResult != CommResults.Ok || e.Request.AckCode != 0x00)
                {
                    logger.InfoFormat("完成发送Gamma失败：TAG【{0}】通讯口【{1}】发送卡【{2}】网口【{3}】接收卡【{4}】",
                        e.Request.Tag, e.Request.PortName, e.Request.DesAddr, e.Request.PortAddr,
                        e.Request.ScanBoardAddr);
                    // The failure is not tied to any particular request, so one failed table or
                    // value halts the next loop check of whichever public send is running.
                    sendGammaOK = false;
                }
                else
                {
                    logger.InfoFormat("完成发送GammaOK：TAG【{0}】通讯口【{1}】发送卡【{2}】网口【{3}】接收卡【{4}】",
                        e.Request.Tag, e.Request.PortName, e.Request.DesAddr, e.Request.PortAddr,
                        e.Request.ScanBoardAddr);
                }
            }
            catch(Exception ex)
            {
                // Exceptions while logging are caught so they do not leave this callback; the flag
                // is not changed on this path.
                logger.Error(string.Format("完成发送Gamma【{0}】异常",e.Request.Tag), ex);
            }
        }
        #endregion

        #region "逐点gamma表下发"

        /// <summary>
        /// Sender-level 10-bit red table: the file is sent to the sender card as a whole, with no
        /// port or receiving-card address. Green and blue below differ only in their builder and
        /// default tag.
        /// </summary>
        private void Send10BitRedGamma(string portName, byte senderIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,
            string TAG = "")
        {
            // An empty or null tag falls back to the method name, which is how the log lines tell
            // the colour requests apart.
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "Send10BitRedGamma";
            }
            // File-table requests use the simple-file timeout, while single-value requests further
            // down use the simple-command timeout.
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.SetSender_Red10GammaTable(portName, senderIndex,
                    CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false, fileName, 0, beginRequestEvent,
                    CompleteRequestEvent);
            // The proxy receives the built package. Success or failure arrives later through the
            // two callbacks passed in, not through a return value.
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }

        /// <summary>
        /// Same shape as the red method, using the green 10-bit sender builder.
        /// </summary>
        private void Send10BitGreenGamma(string portName, byte senderIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "Send10BitGreenGamma";
            }
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.SetSender_Green10GammaTable(portName, senderIndex,
                    CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false, fileName, 0, beginRequestEvent,
                    CompleteRequestEvent);
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }

        /// <summary>
        /// Same shape as the red method, using the blue 10-bit sender builder.
        /// </summary>
        private void Send10BitBlueGamma(string portName, byte senderIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "Send10BitBlueGamma";
            }
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.SetSender_Blue10GammaTable(portName, senderIndex,
                    CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false, fileName, 0, beginRequestEvent,
                    CompleteRequestEvent);
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }
        #endregion

        #region "12bitgamma表下发"

        /// <summary>
        /// Sender-level 12-bit red table. The builder's name does not mention 12 bits; SendGamma
        /// pairs it with the 12-bit file constants.
        /// </summary>
        private void Send12BitRedGamma(string portName, byte senderIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "Send12BitRedGamma";
            }
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.SetSender_RedGammaTable(portName, senderIndex,
                    CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false, fileName, 0, beginRequestEvent,
                    CompleteRequestEvent);
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }

        /// <summary>
        /// Green counterpart of the 12-bit sender table send.
        /// </summary>
        private void Send12BitGreenGamma(string portName, byte senderIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,
             string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "Send12BitGreenGamma";
            }
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.SetSender_GreenGammaTable(portName, senderIndex,
                    CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false, fileName, 0, beginRequestEvent,
                    CompleteRequestEvent);
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }

        /// <summary>
        /// Blue counterpart of the 12-bit sender table send.
        /// </summary>
        private void Send12BitBlueGamma(string portName, byte senderIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,
              string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "Send12BitBlueGamma";
            }
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.SetSender_BlueGammaTable(portName, senderIndex,
                    CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false, fileName, 0, beginRequestEvent,
                    CompleteRequestEvent);
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }
        #endregion

        #region "普通gamma表下发"

        /// <summary>
        /// Ordinary receiving-card red table for one sender and port, addressed to the scan-board
        /// broadcast address so every receiving card behind that port is reached. Here the 22-bit
        /// flag is the builder's last argument.
        /// </summary>
        private void SendScanRedGamma(string portName, byte senderIndex, byte portIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,bool _IsOpen22Bit,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "SendScanRedGamma";
            }
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.SetRedGammaTable(portName, senderIndex, portIndex,
                    SystemAddress.SCANBOARD_BROADCAST_ADDRESS, CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false,
                    fileName, 0, beginRequestEvent, CompleteRequestEvent,_IsOpen22Bit);
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }

        /// <summary>
        /// Green counterpart; the argument layout and timeout match the red method.
        /// </summary>
        private void SendScanGreenGamma(string portName, byte senderIndex, byte portIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,bool _IsOpen22Bit,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "SendScanGreenGamma";
            }
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.SetGreenGammaTable(portName, senderIndex, portIndex,
                    SystemAddress.SCANBOARD_BROADCAST_ADDRESS, CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false,
                    fileName, 0, beginRequestEvent, CompleteRequestEvent, _IsOpen22Bit);
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }

        /// <summary>
        /// Blue counterpart; the argument layout and timeout match the red method.
        /// </summary>
        private void SendScanBlueGamma(string portName, byte senderIndex, byte portIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,bool _IsOpen22Bit,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "SendScanBlueGamma";
            }
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.SetBlueGammaTable(portName, senderIndex, portIndex,
                    SystemAddress.SCANBOARD_BROADCAST_ADDRESS, CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false,
                    fileName, 0, beginRequestEvent, CompleteRequestEvent,_IsOpen22Bit);
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }


        /// <summary>
        /// Extended red table for the 22-bit case. SendGamma calls it only when that switch is on
        /// and passes the flag through as well.
        /// </summary>
        private void SendScanExtendRedGamma(string portName, byte senderIndex, byte portIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,bool _IsOpen22Bit,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "SendScanExtendRedGamma";
            }
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.SetExtendRedGammaTable(portName,
                  senderIndex, portIndex, SystemAddress.SCANBOARD_BROADCAST_ADDRESS, CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false, fileName, 0,
                  beginRequestEvent, CompleteRequestEvent, _IsOpen22Bit);
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }

        /// <summary>
        /// Extended green table; it is sent in the same place and under the same condition as the
        /// red one.
        /// </summary>
        private void SendScanExtendGreenGamma(string portName, byte senderIndex, byte portIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,bool _IsOpen22Bit,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "SendScanExtendGreenGamma";
            }
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.SetExtendGreenGammaTable(portName,
                  senderIndex, portIndex, SystemAddress.SCANBOARD_BROADCAST_ADDRESS, CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false, fileName, 0,
                  beginRequestEvent, CompleteRequestEvent, _IsOpen22Bit);
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }

        /// <summary>
        /// Extended blue table, the last extended table before the gamma value in SendGamma.
        /// </summary>
        private void SendScanExtendBlueGamma(string portName, byte senderIndex, byte portIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent, bool _IsOpen22Bit,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "SendScanExtendBlueGamma";
            }
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.SetExtendBlueGammaTable(portName,
                  senderIndex, portIndex, SystemAddress.SCANBOARD_BROADCAST_ADDRESS, CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false, fileName, 0,
                  beginRequestEvent, CompleteRequestEvent, _IsOpen22Bit);
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }
        #endregion

        #region "Gamma值下发"

        /// <summary>
        /// Writes a single gamma byte to a sender card as a data request rather than a file.
        /// SendGamma gives it the end tag only on the main address.
        /// </summary>
        private void SendSender12bitGammaValue(string portName, byte sendIndex, byte gammaValue,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "SendSender12bitGammaValue";
            }
            PackageRequestWriteData packageRequestWriteData =
                TGProtocolParser.SetSender_12bitGammaValue(portName, sendIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    TAG, false, gammaValue, beginRequestEvent, CompleteRequestEvent);

            _serverProxy.SendRequestWriteData(packageRequestWriteData);
        }

        /// <summary>
        /// 10-bit counterpart of the sender gamma-value write; it has the same timeout and tag
        /// handling.
        /// </summary>
        private void SendSender10bitGammaValue(string portName, byte sendIndex, byte gammaValue,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "SendSender10bitGammaValue";
            }
            PackageRequestWriteData packageRequestWriteData =
                TGProtocolParser.SetSender_10bitGammaValue(portName, sendIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    TAG, false, gammaValue, beginRequestEvent, CompleteRequestEvent);

            _serverProxy.SendRequestWriteData(packageRequestWriteData);
        }

        /// <summary>
        /// Receiving-card gamma value for one sender and port, broadcast to all receiving cards on
        /// that port. This method is used by both SendGamma's scan modes and SendGammaValue.
        /// </summary>
        private void SendScanGammaValue(string portName, byte sendIndex, byte portIndex, int gammaValue,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "SendScanGammaValue";
            }
            PackageRequestWriteData packageRequestWriteData =
                TGProtocolParser.SetGamma(portName, sendIndex, portIndex, SystemAddress.SCANBOARD_BROADCAST_ADDRESS,
                    CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, TAG, false, gammaValue, beginRequestEvent, CompleteRequestEvent);

            _serverProxy.SendRequestWriteData(packageRequestWriteData);
        }

        /// <summary>
        /// Low-grey slope write for one sender and port, broadcast to its receiving cards; only the
        /// builder choice depends on isxbitOpen.
        /// </summary>
        private void SendScanLowGreyPull(string portName, byte sendIndex, byte portIndex, bool isxbitOpen, byte data,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "SendScanLowGreyPull";
            }
            PackageRequestWriteData packageRequestWriteData;
            // True selects SetLowGrayPullNew and false selects SetLowGrayPull. Both get the same
            // address, timeout, tag and data.
            if (isxbitOpen)
            {
                packageRequestWriteData =
               TGProtocolParser.SetLowGrayPullNew(portName, sendIndex, portIndex, SystemAddress.SCANBOARD_BROADCAST_ADDRESS,
                   CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, TAG, false, data, beginRequestEvent, CompleteRequestEvent);
            }
            else
            {
                packageRequestWriteData =
               TGProtocolParser.SetLowGrayPull(portName, sendIndex, portIndex, SystemAddress.SCANBOARD_BROADCAST_ADDRESS,
                   CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, TAG, false, data, beginRequestEvent, CompleteRequestEvent);
            }
            _serverProxy.SendRequestWriteData(packageRequestWriteData);
        }
        #endregion

        #region "10bit逐点gammaD表下发"

        /// <summary>
        /// 10-bit tables for receiving cards. The 22-bit flag comes before the event handlers in
        /// this builder's argument list. Each colour defaults to its own method name as its tag.
        /// </summary>
        private void Send10BitScanRedGamma(string portName, byte senderIndex, byte portIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent, bool isOpen22Bit,
            string TAG = "")
        {
            // Unlike the sender-level methods, these take a port index and reach receiving cards
            // through the broadcast address.
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "Send10BitScanRedGamma";
            }
            // SendGamma uses this builder for SCAN10 with the TEMP_10BITGAMMA_FILE constant, which
            // is the same file given to the sender-level 10-bit red table.
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.Set10BitRedGammaTable(portName, senderIndex, portIndex,
                    SystemAddress.SCANBOARD_BROADCAST_ADDRESS, CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false,
                    fileName, 0, isOpen22Bit, beginRequestEvent, CompleteRequestEvent);
            // The completion reply is routed to CompleteRequest, where a failure halts SendGamma
            // at its next entry.
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }

        /// <summary>
        /// Green receiving-card 10-bit table, with the same argument order as the red one.
        /// </summary>
        private void Send10BitScanGreenGamma(string portName, byte senderIndex, byte portIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent, bool isOpen22Bit,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "Send10BitScanGreenGamma";
            }
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.Set10BitGreenGammaTable(portName, senderIndex, portIndex,
                    SystemAddress.SCANBOARD_BROADCAST_ADDRESS, CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false,
                    fileName, 0, isOpen22Bit, beginRequestEvent, CompleteRequestEvent);
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }

        /// <summary>
        /// Blue receiving-card 10-bit table. SendGamma sends it just before the scan gamma value in
        /// SCAN10 mode.
        /// </summary>
        private void Send10BitScanBlueGamma(string portName, byte senderIndex, byte portIndex, string fileName,
            BeginPackageRequestEventHandler beginRequestEvent, CompletePackageRequestEventHandler CompleteRequestEvent, bool isOpen22Bit,
            string TAG = "")
        {
            if (string.IsNullOrEmpty(TAG))
            {
                TAG = "Send10BitScanBlueGamma";
            }
            PackageRequestWriteFile packageRequestWriteFile =
                TGProtocolParser.Set10BitBlueGammaTable(portName, senderIndex, portIndex,
                    SystemAddress.SCANBOARD_BROADCAST_ADDRESS, CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, TAG, false,
                    fileName, 0, isOpen22Bit, beginRequestEvent, CompleteRequestEvent);
            _serverProxy.SendRequestWriteFile(packageRequestWriteFile);
        }
        #endregion
    }
}
