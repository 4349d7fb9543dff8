/*
 * Reads LED scan board parameters through a server proxy as a chain of asynchronous requests, all
 * of which report back to one callback, ReadOneScanBoardParamtersComplete. That callback tells the
 * replies apart by their Tag. ReadParamters queues targets from the screen's port list and raises
 * BeginReadScanBoardParamtersEvent. Any reply whose Tag matches none of the known tags is taken as
 * the base parameter read: it builds a ScanBoardProperty and picks a chip-specific follow-up read,
 * or goes straight to the gamma stage. When gamma tables are wanted, an extended red-green-blue
 * chain and a standard red-green-blue chain are started together, and each step sends the next
 * from the callback. Tables arrive as temp files that are read into 512-byte fields, and the
 * standard blue step raises CompleteScanBoardParamtersEvent with the property, the last base
 * request and all six tables.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Nova.Message.Common;
using Nova.IO.Port;

using Nova.LCT.Message.Client;
using Nova.LCT.GigabitSystem.DataClass;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.ChipDataClass;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipInterface;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipRegisterFilter;
using Nova.LCT.GigabitSystem.ProtocolEnum;
using Nova.Equipment.Protocol.TGProtocol;
using Nova.LCT.GigabitSystem.LS9929Caculater;
using Nova.LCT.GigabitSystem.LS9935Caculater;
using Nova.LCT.GigabitSystem.LS9926Caculater;
using Nova.LCT.GigabitSystem.LS9930Caculater;
using Nova.LCT.GigabitSystem.SupperDisplayConstruct;
using System.IO;

#endregion

namespace GammaCoreProcess
{
    /// <summary>
    /// All the state of a read sequence sits in fields that every callback shares. Calling
    /// ReadParamters again clears the queue and resets the counter, but leaves the property, the
    /// last base request and the six tables as they were.
    /// </summary>
    public class ReadScanBoardParameters
    {
        /// <summary>
        /// Raised to start the base parameter read of one queued entry. Its args carry the port
        /// name, the three addresses and ReadOneScanBoardParamtersComplete, so the listener's reply
        /// comes back into the dispatcher here.
        /// </summary>
        public event BeginReadSBParametersEventHandler BeginReadScanBoardParamtersEvent;
        /// <summary>
        /// Raised with true when a chain ends on success, and with false when the failure path
        /// finds no queued entry left. Both cases pass the same field arrays and property.
        /// </summary>
        public event CompleteReadSBParametersEventHandler CompleteScanBoardParamtersEvent;
        readonly ILCTServerBaseProxy _serverProxy;
        readonly ILEDDisplayInfo _screenInfo;

        /// <summary>
        /// Position in _readParamtersList of the next entry the failure path may start.
        /// ReadParamters sets it to 1, and the end of the callback advances it.
        /// </summary>
        int _curReadParametersIndex;
        readonly string _portName;

        /// <summary>
        /// Queue of read targets, one per port entry of the screen, rebuilt on each ReadParamters
        /// call.
        /// </summary>
        readonly List<ScanBoardAddrInfo> _readParamtersList = new List<ScanBoardAddrInfo>();

        /// <summary>
        /// Request of the last successful base parameter read, handed to the completion args. It
        /// stays null until such a read succeeds, and the failure path fills it with the failing
        /// request if it is still null.
        /// </summary>
        private PackageBase _requestData;
        /// <summary>
        /// Standard gamma tables, 512 bytes each, reused across reads. A reply file copies over
        /// only its own length, so a shorter file leaves older bytes behind, and a longer one makes
        /// Array.Copy throw into the empty catch, leaving the table as it was.
        /// </summary>
        private readonly byte[] _redGammaTable = new byte[512];
        private readonly byte[] _greenGammaTable = new byte[512];
        private readonly byte[] _blueGammaTable = new byte[512];

        /// <summary>
        /// When true, each success path that would raise completion starts the two gamma chains
        /// instead. It is set only through the constructors.
        /// </summary>
        readonly bool _IsNeedReadGammaTable;
        /// <summary>
        /// Passed as is22bit to all six gamma reads. The first constructor leaves it false.
        /// </summary>
        readonly bool _IsOpen22Bit;
        /// <summary>
        /// Starts as an empty property and is replaced only when a base parameter block parses. The
        /// chip checks in the dispatcher read it after every base reply.
        /// </summary>
        private ScanBoardProperty _scanBdProperty = new ScanBoardProperty();

        /// <summary>
        /// One queued read target: sender, port and scan board address, passed unchanged into the
        /// begin event args.
        /// </summary>
        class ScanBoardAddrInfo
        {
            public byte SenderAddr;
            public byte PortAddr;
            public UInt16 ScanBoardAddr;
        }

        public string stringTag { get; set; }

        /// <summary>
        /// Leaves _IsOpen22Bit false, so every gamma read from an instance built here passes
        /// is22bit as false.
        /// </summary>
        public ReadScanBoardParameters(ILCTServerBaseProxy serverProxy, string commPortName, ILEDDisplayInfo screenInfo, List<SenderRedundancyInfo> senderRedundancyInfo, bool IsNeedReadGammaTable = false)
        {
            _serverProxy = serverProxy;
            _portName = commPortName;
            _screenInfo = screenInfo;
            _IsNeedReadGammaTable = IsNeedReadGammaTable;
        }

        /// <summary>
        /// Same as the other constructor, but it also sets the flag passed as is22bit to every
        /// gamma read.
        /// </summary>
        public ReadScanBoardParameters(ILCTServerBaseProxy serverProxy, string commPortName, ILEDDisplayInfo screenInfo, List<SenderRedundancyInfo> senderRedundancyInfo, bool isOpen22Bit, bool IsNeedReadGammaTable = false)
        {
            _serverProxy = serverProxy;
            _portName = commPortName;
            _screenInfo = screenInfo;
            _IsOpen22Bit = isOpen22Bit;
            _IsNeedReadGammaTable = IsNeedReadGammaTable;
        }

        /// <summary>
        /// Starts the read: card 0 of each port entry of the screen goes on the read list, and the
        /// listener of BeginReadScanBoardParamtersEvent is asked to read the first. When a read
        /// fails, the failure path asks for the next.
        /// </summary>
        public void ReadParamters()
        {
            List<ScreenPortAddrInfo> portAddrInfoList;
            // The screen info fills the list through an out parameter, and each entry yields one
            // sender and port pair.
            _screenInfo.GetScreenPortAddrInfo(out portAddrInfoList);
            _readParamtersList.Clear();
            foreach (ScreenPortAddrInfo portAddrInfo in portAddrInfoList)
            {
                _readParamtersList.Add(new ScanBoardAddrInfo { SenderAddr = portAddrInfo.SenderIndex, PortAddr = portAddrInfo.PortIndex, ScanBoardAddr = 0 });
            }
            // Set to 1 because entry 0 is requested right away below. The failure path uses this
            // index for its next begin event.
            _curReadParametersIndex = 1;
            // With an empty queue or no listener nothing is sent, and neither event is raised for
            // this call.
            if (_readParamtersList.Count > 0 && BeginReadScanBoardParamtersEvent != null)
            {
                BeginReadScanBoardParamtersEvent(this, new BeginReadScanBoardParametersArgs(_portName, _readParamtersList[0].SenderAddr,
                                                                                            _readParamtersList[0].PortAddr, _readParamtersList[0].ScanBoardAddr, ReadOneScanBoardParamtersComplete));
            }
        }

        /// <summary>
        /// Asks for the standard red table as a file. The reply reaches the dispatcher with the tag
        /// given here, which must match the string it compares against, and that branch then asks
        /// for green.
        /// </summary>
        private void ReadScanBoardRedGamma(byte senderAddr, byte portAddr, UInt16 scanBoardAddr, bool is22bit)
        {
            // A fresh Guid names a separate temp file for each request, so the standard and
            // extended reads that are in flight together never share a path.
            PackageRequestReadFile tempRequest = TGProtocolParser.ReadRedGammaTable(_portName, senderAddr, portAddr, scanBoardAddr,
                CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, "ReadRedGammaTable", ConstValue.TEMP_FOLDER + Guid.NewGuid(), null, 
                ReadOneScanBoardParamtersComplete, is22bit);
            _serverProxy.SendRequestReadFile(tempRequest);
        }

        /// <summary>
        /// Second step of the standard chain, sent from the red reply's branch. The branch for its
        /// reply asks for blue.
        /// </summary>
        private void ReadScanBoardGreenGamma(byte senderAddr, byte portAddr, UInt16 scanBoardAddr, bool is22bit)
        {
            PackageRequestReadFile tempRequest = TGProtocolParser.ReadGreenGammaTable(_portName, senderAddr, portAddr, scanBoardAddr,
                CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, "ReadGreenGammaTable", ConstValue.TEMP_FOLDER + Guid.NewGuid(), null,
                ReadOneScanBoardParamtersComplete, is22bit);
            _serverProxy.SendRequestReadFile(tempRequest);
        }

        /// <summary>
        /// Last step of the standard chain. The branch for its reply raises the completion event
        /// with true.
        /// </summary>
        private void ReadScanBoardBlueGamma(byte senderAddr, byte portAddr, UInt16 scanBoardAddr, bool is22bit)
        {
            PackageRequestReadFile tempRequest = TGProtocolParser.ReadBlueGammaTable(_portName, senderAddr, portAddr, scanBoardAddr,
                CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, "ReadBlueGammaTable", ConstValue.TEMP_FOLDER + Guid.NewGuid(), null, 
                ReadOneScanBoardParamtersComplete, is22bit);
            _serverProxy.SendRequestReadFile(tempRequest);
        }

        /// <summary>
        /// First step of the extended chain, sent just before the standard red read. The branch for
        /// its reply asks for extended green.
        /// </summary>
        private void ReadExtendRedGamma(byte senderAddr, byte portAddr, UInt16 scanBoardAddr, bool is22bit)
        {
            PackageRequestReadFile tempRequest = TGProtocolParser.ReadExtendRedGammaTable(_portName, senderAddr, portAddr, scanBoardAddr,
                CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, "ReadExtendRedGammaTable", ConstValue.TEMP_FOLDER + Guid.NewGuid(), null, 
                ReadOneScanBoardParamtersComplete, is22bit);
            _serverProxy.SendRequestReadFile(tempRequest);
        }

        /// <summary>
        /// Sent from the extended red reply's branch. The branch for its reply asks for extended
        /// blue.
        /// </summary>
        private void ReadExtendGreenGamma(byte senderAddr, byte portAddr, UInt16 scanBoardAddr, bool is22bit)
        {
            PackageRequestReadFile tempRequest = TGProtocolParser.ReadExtendGreenGammaTable(_portName, senderAddr, portAddr, scanBoardAddr,
                CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, "ReadExtendGreenGammaTable", ConstValue.TEMP_FOLDER + Guid.NewGuid(), null, 
                ReadOneScanBoardParamtersComplete, is22bit);
            _serverProxy.SendRequestReadFile(tempRequest);
        }

        /// <summary>
        /// Last step of the extended chain. The branch for its reply only stores the table and
        /// raises no event.
        /// </summary>
        private void ReadExtendBlueGamma(byte senderAddr, byte portAddr, UInt16 scanBoardAddr, bool is22bit)
        {
            PackageRequestReadFile tempRequest = TGProtocolParser.ReadExtendBlueGammaTable(_portName, senderAddr, portAddr, scanBoardAddr,
                CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, "ReadExtendBlueGammaTable", ConstValue.TEMP_FOLDER + Guid.NewGuid(), null, 
                ReadOneScanBoardParamtersComplete, is22bit);
            _serverProxy.SendRequestReadFile(tempRequest);
        }

        /// <summary>
        /// Tags that the dispatcher compares by string equality to tell chip-specific replies
        /// apart.
        /// </summary>
        private readonly string STR_TAG_ReadScannerParametersSc9960Special = "ReadScannerParametersSc9960Special";
        private readonly string STR_TAG_ReadScannerParametersSc9918Special = "ReadScannerParametersSc9918Special";
        /// <summary>
        /// Reads the extra parameter data of an LS9960 board. The dispatcher's base branch calls it
        /// when the parsed driver chip is LS9960, and the reply comes back under the Sc9960 tag.
        /// </summary>
        public void ReadScanner_PM9960(byte senderAddr, byte portAddr, UInt16 scanBdAddr)
        {
			  PackageRequestReadData request = TGProtocolParser.ReadScanner_DMPM(
                _portName, senderAddr, portAddr, scanBdAddr,
                CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                STR_TAG_ReadScannerParametersSc9960Special, 0x800,
                null, ReadOneScanBoardParamtersComplete);

            _serverProxy.SendRequestReadData(request);
        }

        /// <summary>
        /// Tags for replies that carry a special register group or a chip parameter register block.
        /// </summary>
        private readonly string STR_TAG_ISpecialRegister = "ReadSpecialRegister";
        private readonly string STR_TAG_ILSChipParamRegister = "ILSChipParamRegister";

        /// <summary>
        /// Single callback for every request in this class. On success it routes by Tag, stores
        /// what the reply holds, and sends the next request or raises completion; on failure it
        /// falls to the retry-or-finish path. Branches that start the gamma chains return at once,
        /// so for those replies the counter at the end is not advanced.
        /// </summary>
        private void ReadOneScanBoardParamtersComplete(object sender, CompletePackageRequestEventArgs e)
        {
            // A reply counts as success only when packing, communication and the device
            // acknowledgement (AckCode 0) all succeed. Anything else takes the else path at the
            // bottom.
            if (e.Request.PackResult == PackageResults.Success &&
                e.Request.CommResult == CommResults.Ok &&
                e.Request.AckCode == 0)
            {
                if (e.Request.Tag == "ReadRedGammaTable")
                {
                    string localFilePath = "";
                    byte[] redGammaTable = null;
                    // Parsing yields the path of the temp file the table was written to. If no
                    // such file exists, the table stays as it was and the chain still moves on to
                    // green.
                    TGProtocolParser.ParseRedGammaTable((PackageRequestReadFile) e.Request, out localFilePath);
                    if (File.Exists(localFilePath))
                    {
                        try
                        {
                            // FileShare.ReadWrite lets the file open even while another handle
                            // still has it open for writing.
                            using (FileStream fs = new FileStream(localFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                redGammaTable = new byte[fs.Length];
                                fs.Read(redGammaTable, 0, (int) fs.Length);
                                // Copies into the field first and then into the property's table,
                                // so both hold the same bytes when the completion args are built.
                                Array.Copy(redGammaTable, _redGammaTable, redGammaTable.Length);
                                if (_scanBdProperty != null)
                                {
                                    Array.Copy(_redGammaTable, _scanBdProperty.RedGammaTable, _redGammaTable.Length);
                                }
                            }
                            // Deletion sits inside the try, after the using block, so it runs only
                            // when reading and copying succeeded. An exception leaves the temp
                            // file on disk.
                            File.Delete(localFilePath);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // The addresses are taken from the reply, so the next step targets the same
                    // board without consulting the queue.
                    ReadScanBoardGreenGamma(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr, _IsOpen22Bit);
                }
                else if (e.Request.Tag == "ReadGreenGammaTable")
                {
                    string localFilePath = "";
                    byte[] greenGammaTable = null;
                    TGProtocolParser.ParseRedGammaTable((PackageRequestReadFile) e.Request, out localFilePath);
                    if (File.Exists(localFilePath))
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(localFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                greenGammaTable = new byte[fs.Length];
                                fs.Read(greenGammaTable, 0, (int) fs.Length);
                                Array.Copy(greenGammaTable, _greenGammaTable, greenGammaTable.Length);
                                if (_scanBdProperty != null)
                                {
                                    Array.Copy(_greenGammaTable, _scanBdProperty.GreenGammaTable, _greenGammaTable.Length);
                                }
                            }
                            File.Delete(localFilePath);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // Continues the chain whatever happened to the file.
                    ReadScanBoardBlueGamma(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr, _IsOpen22Bit);
                }
                else if (e.Request.Tag == "ReadBlueGammaTable")
                {
                    string localFilePath = "";
                    byte[] blueGammaTable = null;
                    TGProtocolParser.ParseRedGammaTable((PackageRequestReadFile) e.Request, out localFilePath);
                    if (File.Exists(localFilePath))
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(localFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                blueGammaTable = new byte[fs.Length];
                                fs.Read(blueGammaTable, 0, (int) fs.Length);
                                Array.Copy(blueGammaTable, _blueGammaTable, blueGammaTable.Length);
                                if (_scanBdProperty != null)
                                {
                                    Array.Copy(_blueGammaTable, _scanBdProperty.BlueGammaTable, _blueGammaTable.Length);
                                }
                            }
                            File.Delete(localFilePath);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // End of the standard chain. The extended tables are passed as they stand,
                    // since nothing here waits for the extended chain to finish.
                    if (CompleteScanBoardParamtersEvent != null)
                        CompleteScanBoardParamtersEvent(this, new ReadScanBoardParametersCompleteArgs(true, _requestData, _scanBdProperty, _redGammaTable, _greenGammaTable, _blueGammaTable, _extendRedGammaTable, _extendGreenGammaTable, _extendBlueGammaTable));
                }
                else if (e.Request.Tag == STR_TAG_ReadScannerParametersSc9918Special)
                {
                    // Chip-specific data for LS99xx boards: the parsed bytes go into the PmData of
                    // the one chip data object that matches the driver chip type, and other chip
                    // types copy nothing.
                    byte[] data = null;
                    int packagesRecv = 0;
                    if (TGProtocolParser.ParseScanner_DMSecond((PackageRequestReadData)e.Request, out data, out packagesRecv))
                    {
                        if (_scanBdProperty.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9918)
                        {
                            Array.Copy(data, _scanBdProperty.LS9918Data.PmData, data.Length);
                        }
                        else if (_scanBdProperty.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9929)
                        {
                            Array.Copy(data, _scanBdProperty.LS9929Data.PmData, data.Length);
                        }
                        else if (_scanBdProperty.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9935)
                        {
                            Array.Copy(data, _scanBdProperty.LS9935Data.PmData, data.Length);
                        }
                        else if (_scanBdProperty.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9926)
                        {
                            Array.Copy(data, _scanBdProperty.LS9926Data.PmData, data.Length);
                        }
                        else if (_scanBdProperty.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9930)
                        {
                            Array.Copy(data, _scanBdProperty.LS9930Data.PmData, data.Length);
                        }

                        // Runs after PmData is filled and before this pass's gamma reads, so it
                        // works with the red table the property holds at this moment. A failed
                        // parse skips both the copy and this call.
                        SaveLS99XXChipConfig(ref _scanBdProperty);
                    }

                    // Starts the extended and standard chains back to back and returns, so the
                    // counter at the end of the method is not advanced for this reply. Without
                    // gamma tables, completion is raised here instead.
                    if (_IsNeedReadGammaTable)
                    {
                        ReadExtendRedGamma(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr, _IsOpen22Bit);

                        ReadScanBoardRedGamma(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr, _IsOpen22Bit);
                        return;
                    }
                    else
                    {
                        if (CompleteScanBoardParamtersEvent != null)
                            CompleteScanBoardParamtersEvent(this, new ReadScanBoardParametersCompleteArgs(true, _requestData, _scanBdProperty, _redGammaTable, _greenGammaTable, _blueGammaTable, _extendRedGammaTable, _extendGreenGammaTable, _extendBlueGammaTable));
                    }
                }
                else if (e.Request.Tag == STR_TAG_ReadScannerParametersSc9960Special)
                {
                    byte[] data = null;
                    int packagesRecv = 0;

                    // Only a successful parse fills LS9960Data.PmData. The chain or completion
                    // below runs either way.
                    if (TGProtocolParser.ParseScanner_DMPM((PackageRequestReadData)e.Request, out data, out packagesRecv))
                    {
                        Array.Copy(data, _scanBdProperty.LS9960Data.PmData, data.Length);
                    }

                    if (_IsNeedReadGammaTable)
                    {
                        ReadExtendRedGamma(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr, _IsOpen22Bit);

                        ReadScanBoardRedGamma(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr, _IsOpen22Bit);
                        return;
                    }
                    else
                    {
                        if (CompleteScanBoardParamtersEvent != null)
                            CompleteScanBoardParamtersEvent(this, new ReadScanBoardParametersCompleteArgs(true, _requestData, _scanBdProperty, _redGammaTable, _greenGammaTable, _blueGammaTable, _extendRedGammaTable, _extendGreenGammaTable, _extendBlueGammaTable));
                    }
                } 
                else if (e.Request.Tag == this.STR_TAG_ISpecialRegister)
                {
                    // The reply data is applied only when the chip property implements the special
                    // group interface. Otherwise it is ignored and the flow moves on unchanged.
                    byte[] data = (e.Request as PackageRequestReadData).Data;
                    if (_scanBdProperty.ChipPropey is ISpecialGroupRegistor)
                    {
                        ((ISpecialGroupRegistor)_scanBdProperty.ChipPropey).FromSpecialGroupBytes(data);
                    }

                    if (_IsNeedReadGammaTable)
                    {
                        ReadExtendRedGamma(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr, _IsOpen22Bit);

                        ReadScanBoardRedGamma(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr, _IsOpen22Bit);
                        return;
                    }
                    else
                    {
                        if (CompleteScanBoardParamtersEvent != null)
                            CompleteScanBoardParamtersEvent(this, new ReadScanBoardParametersCompleteArgs(true, _requestData, _scanBdProperty, _redGammaTable, _greenGammaTable, _blueGammaTable, _extendRedGammaTable, _extendGreenGammaTable, _extendBlueGammaTable));
                    }
                }
                else if (e.Request.Tag == this.STR_TAG_ILSChipParamRegister)
                {
                    // Reply to the register request built in the base branch. The bytes are
                    // decoded with the board's decode type, and then the property is refreshed
                    // through the same chip object; both steps are skipped if the chip property
                    // lacks the interface.
                    byte[] data = (e.Request as PackageRequestReadData).Data;
                    if (_scanBdProperty.ChipPropey is ILSChipParamRegistor)
                    {
                        (_scanBdProperty.ChipPropey as ILSChipParamRegistor).FromLSChipPMDataBytes(data, _scanBdProperty.StandardLedModuleProp.DecType);
                        (_scanBdProperty.ChipPropey as ILSChipParamRegistor).RefreshScanBoardProperty(ref _scanBdProperty);
                    }

                    if (_IsNeedReadGammaTable)
                    {
                        ReadExtendRedGamma(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr, _IsOpen22Bit);

                        ReadScanBoardRedGamma(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr, _IsOpen22Bit);
                        return;
                    }
                    else
                    {
                        if (CompleteScanBoardParamtersEvent != null)
                            CompleteScanBoardParamtersEvent(this, new ReadScanBoardParametersCompleteArgs(true, _requestData, _scanBdProperty, _redGammaTable, _greenGammaTable, _blueGammaTable, _extendRedGammaTable, _extendGreenGammaTable, _extendBlueGammaTable));
                    }
                }
                else if (e.Request.Tag == "ReadExtendRedGammaTable")
                {
                    string localFilePath = "";
                    byte[] extendRedGammaTable = null;
                    // Extended tables are checked by CheckExtendGammaIsValid before copying, so an
                    // invalid file leaves the extended field unchanged. Unlike the standard
                    // tables, they are not copied into the property.
                    TGProtocolParser.ParseExtendRedGammaTable((PackageRequestReadFile) e.Request, out localFilePath);
                    if (File.Exists(localFilePath))
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(localFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                extendRedGammaTable = new byte[fs.Length];
                                fs.Read(extendRedGammaTable, 0, (int) fs.Length);

                                if (CustomTransform.CheckExtendGammaIsValid(extendRedGammaTable))
                                {
                                    Array.Copy(extendRedGammaTable, _extendRedGammaTable, extendRedGammaTable.Length);
                                }
                            }
                            File.Delete(localFilePath);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // The next extended step is sent even when the file was missing or invalid.
                    ReadExtendGreenGamma(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr, _IsOpen22Bit);
                }
                else if (e.Request.Tag == "ReadExtendGreenGammaTable")
                {
                    string localFilePath = "";
                    byte[] extendGreenGammaTable = null;
                    TGProtocolParser.ParseExtendGreenGammaTable((PackageRequestReadFile) e.Request, out localFilePath);
                    if (File.Exists(localFilePath))
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(localFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                extendGreenGammaTable = new byte[fs.Length];
                                fs.Read(extendGreenGammaTable, 0, (int) fs.Length);
                                if (CustomTransform.CheckExtendGammaIsValid(extendGreenGammaTable))
                                {
                                    Array.Copy(extendGreenGammaTable, _extendGreenGammaTable, extendGreenGammaTable.Length);
                                }
                            }
                            File.Delete(localFilePath);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    ReadExtendBlueGamma(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr, _IsOpen22Bit);
                }
                else if (e.Request.Tag == "ReadExtendBlueGammaTable")
                {
                    string localFilePath = "";
                    byte[] extendBlueGammaTable = null;
                    // The extended chain ends in this branch without raising any event, so
                    // completion comes only from the standard blue branch.
                    TGProtocolParser.ParseExtendBlueGammaTable((PackageRequestReadFile) e.Request, out localFilePath);
                    if (File.Exists(localFilePath))
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(localFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                extendBlueGammaTable = new byte[fs.Length];
                                fs.Read(extendBlueGammaTable, 0, (int) fs.Length);
                                if (CustomTransform.CheckExtendGammaIsValid(extendBlueGammaTable))
                                {
                                    Array.Copy(extendBlueGammaTable, _extendBlueGammaTable, extendBlueGammaTable.Length);
                                }
                            }
                            File.Delete(localFilePath);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    // Any tag not matched above is taken as the reply to the base parameter read,
                    // and its request is kept for the completion args.
                    _requestData = e.Request;

                    PackageRequestReadData data = (PackageRequestReadData) e.Request;
                    byte[] dataBuffer;
                    // A failed parse keeps the previous property, which the chip checks below then
                    // use.
                    if (TGProtocolParser.ParseOnePackageSBParameters(data, out dataBuffer))
                    {
                        _scanBdProperty = new ScanBoardProperty();
                        _scanBdProperty.FromArray(dataBuffer);
                    }

                    // Chooses the follow-up read by chip. LS9960 boards get their own read, and
                    // chips with an LS parameter register get a register read of the length and
                    // address they report. Any other board goes straight to the gamma stage or to
                    // completion.
                    if (_scanBdProperty.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9960)
                    {
                        ReadScanner_PM9960(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr);
                    }
                    else if (_scanBdProperty.ChipPropey is ILSChipParamRegistor)
                    {
                        var dataLen = (_scanBdProperty.ChipPropey as ILSChipParamRegistor).ReadPMDataLen;
                        var regAddr = (_scanBdProperty.ChipPropey as ILSChipParamRegistor).ReadPMDataRegisterAddr;
                        // The 32-bit register address is split into high and low 16-bit halves;
                        // for example, 0x00120034 gives 0x0012 and 0x0034. The reply returns under
                        // STR_TAG_ILSChipParamRegister.
                        var request = new PackageRequestReadData(
                            _portName,
                            (byte)254,
                            e.Request.DesAddr,
                            (byte)1,
                            e.Request.PortAddr,
                            e.Request.ScanBoardAddr,
                            (ushort)((regAddr >> 16) & 0xffff),
                            (ushort)(regAddr & 0xffff),
                            (byte)0,
                            CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                            STR_TAG_ILSChipParamRegister,
                            dataLen,
                            null,
                            ReadOneScanBoardParamtersComplete);
                        _serverProxy.SendRequestReadData(request);
                    }
                    else
                    {
                        if (_IsNeedReadGammaTable)
                        {
                            ReadExtendRedGamma(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr, _IsOpen22Bit);

                            ReadScanBoardRedGamma(e.Request.DesAddr, e.Request.PortAddr, e.Request.ScanBoardAddr, _IsOpen22Bit);
                            return;
                        }
                        else
                        {
                            if (CompleteScanBoardParamtersEvent != null)
                                CompleteScanBoardParamtersEvent(this, new ReadScanBoardParametersCompleteArgs(true, _requestData, _scanBdProperty, _redGammaTable, _greenGammaTable, _blueGammaTable, _extendRedGammaTable, _extendGreenGammaTable, _extendBlueGammaTable));
                        }
                    }
                }
            }
            else
            {
                // Failure path. If queued boards remain, it asks the listener to start reading the
                // next one. Otherwise it reports completion with false, using whatever has been
                // gathered so far.
                if (_curReadParametersIndex < _readParamtersList.Count)
                {
                    if (BeginReadScanBoardParamtersEvent != null)
                    {
                        BeginReadScanBoardParamtersEvent(this,
                                                         new BeginReadScanBoardParametersArgs(_portName,
                                                                                              _readParamtersList[_curReadParametersIndex].SenderAddr,
                                                                                              _readParamtersList[_curReadParametersIndex].PortAddr, _readParamtersList[_curReadParametersIndex].ScanBoardAddr, ReadOneScanBoardParamtersComplete));
                    }
                }
                else
                {
                    if (CompleteScanBoardParamtersEvent != null)
                    {
                        // When no base read succeeded during the sequence, the failing request is
                        // passed instead, so the completion args carry a request either way.
                        if (_requestData == null)
                        {
                            _requestData = e.Request;
                        }
                        CompleteScanBoardParamtersEvent(this, new ReadScanBoardParametersCompleteArgs(false, _requestData, _scanBdProperty, _redGammaTable, _greenGammaTable, _blueGammaTable, _extendRedGammaTable, _extendGreenGammaTable, _extendBlueGammaTable));
                    }
                }
            }
            // Runs after every reply except those whose branch returned after starting the gamma
            // chains, so the index grows with replies, not with boards. Take two entries: a
            // successful base reply for entry 0 that goes on to a register read raises the index
            // to 2. If that register read then fails, completion is raised with false instead of
            // starting entry 1.
            _curReadParametersIndex++;
        }

        /// <summary>
        /// Extended gamma tables, 512 bytes each, filled only by replies that pass validation and
        /// never copied into the property.
        /// </summary>
        private readonly byte[] _extendRedGammaTable = new byte[512];
        private readonly byte[] _extendGreenGammaTable = new byte[512];
        private readonly byte[] _extendBlueGammaTable = new byte[512];

        /// <summary>
        /// Works on a clone of the chip data and copies the result back only at the end. Any
        /// exception is swallowed, leaving the property's chip data unchanged.
        /// </summary>
        private void SaveLS99XXChipConfig(ref ScanBoardProperty scanBdProperty)
        {
            // A null property is left as it is.
            if (scanBdProperty == null)
                return;
            try
            {
                // Only LS9929, LS9935, LS9926 and LS9930 are handled. For LS9918 or any other
                // chip, the method changes nothing.
                if (scanBdProperty.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9929)
                {
                    LS9929SpecialParamterCaculate specialParCalc = new LS9929SpecialParamterCaculate();
                    // The calculator works on a clone of the chip data. It takes the decode type
                    // and the physical data group count from the same property and runs the four
                    // update calls in the same order for each chip.
                    specialParCalc.ls9929Data = (LS9929Data)scanBdProperty.LS9929Data.Clone();
                    DecodeType decodeType = scanBdProperty.StandardLedModuleProp.DecType;
                    specialParCalc.ReadParamaters(false, decodeType);
                    specialParCalc.UpdateNovaPortPhase(scanBdProperty.PhysicalDataGroupNum);
                    specialParCalc.Initailize(false);
                    specialParCalc.UpdateParamaters(true);

                    // The property's red gamma table is copied into GameTable after
                    // UpdateParamaters, replacing whatever the calculator left there, before the
                    // clone is copied back.
                    Array.Copy(scanBdProperty.RedGammaTable, specialParCalc.ls9929Data.GameTable, scanBdProperty.RedGammaTable.Length);
                    specialParCalc.ls9929Data.CopyTo(scanBdProperty.LS9929Data);
                }
                else if (scanBdProperty.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9935)
                {
                    LS9935SpecialParamterCaculate specialParCalc = new LS9935SpecialParamterCaculate();
                    specialParCalc.ls9935Data = (LS9935Data)scanBdProperty.LS9935Data.Clone();
                    DecodeType decodeType = scanBdProperty.StandardLedModuleProp.DecType;
                    specialParCalc.ReadParamaters(false, decodeType);
                    specialParCalc.UpdateNovaPortPhase(scanBdProperty.PhysicalDataGroupNum);
                    specialParCalc.Initailize(false);
                    specialParCalc.UpdateParamaters(true);

                    Array.Copy(scanBdProperty.RedGammaTable, specialParCalc.ls9935Data.GameTable, scanBdProperty.RedGammaTable.Length);
                    specialParCalc.ls9935Data.CopyTo(scanBdProperty.LS9935Data);
                }
                else if (scanBdProperty.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9926)
                {
                    LS9926SpecialParamterCaculate specialParCalc = new LS9926SpecialParamterCaculate();
                    specialParCalc.ls9926Data = (LS9926Data)scanBdProperty.LS9926Data.Clone();
                    DecodeType decodeType = scanBdProperty.StandardLedModuleProp.DecType;
                    specialParCalc.ReadParamaters(false, decodeType);
                    specialParCalc.UpdateNovaPortPhase(scanBdProperty.PhysicalDataGroupNum);
                    specialParCalc.Initailize(false);
                    specialParCalc.UpdateParamaters(true);

                    Array.Copy(scanBdProperty.RedGammaTable, specialParCalc.ls9926Data.GameTable, scanBdProperty.RedGammaTable.Length);
                    specialParCalc.ls9926Data.CopyTo(scanBdProperty.LS9926Data);
                }
                else if (scanBdProperty.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9930)
                {
                    LS9930SpecialParamterCaculate specialParCalc = new LS9930SpecialParamterCaculate();
                    specialParCalc.ls9930Data = (LS9930Data)scanBdProperty.LS9930Data.Clone();
                    DecodeType decodeType = scanBdProperty.StandardLedModuleProp.DecType;
                    specialParCalc.ReadParamaters(false, decodeType);
                    specialParCalc.UpdateNovaPortPhase(scanBdProperty.PhysicalDataGroupNum);
                    specialParCalc.Initailize(false);
                    specialParCalc.UpdateParamaters(true);

                    Array.Copy(scanBdProperty.RedGammaTable, specialParCalc.ls9930Data.GameTable, scanBdProperty.RedGammaTable.Length);
                    specialParCalc.ls9930Data.CopyTo(scanBdProperty.LS9930Data);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
