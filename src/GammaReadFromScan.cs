/*
 * Reads the red, green and blue gamma tables stored in display hardware and converts them into a
 * GammaTable. The constructor stores the port, the screen port list and the mode flags.
 * GetGammaTableFromHardware then resolves the addresses and length with GetGammaAddr and picks
 * either the scanner-card read or the sender-card read. Both read paths fill the three shared
 * channel buffers first, and the conversion helpers read those buffers afterwards through
 * GammaCommon, so a read must succeed before any conversion runs. Address selection and read-path
 * selection use the same mode tests and must be kept in step.
 */
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.Common.Gamma;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Nova.LCT.Message.Client;
using LCT.Utils.Models;
using LCT.DataManager;

namespace GammaCoreProcess
{
    /// <summary>
    /// Every setting is fixed at construction, and each call to GetGammaTableFromHardware
    /// overwrites the channel buffers.
    /// </summary>
    public class GammaReadFromScan
    {
        private readonly HDEnableMode _hDEnable;
        private readonly bool _is22BitEnable;
        private readonly string _comPort;
        private readonly ILCTServerBaseProxy _serverProxy;
        private readonly List<ScreenPortAddrInfo> _screenPortAddrInfo;
        private readonly bool _isMultimodeHighDepth;
        private readonly GammaSource _gammaSource;
        /// <summary>
        /// Converter for raw channel bytes; one instance serves every conversion and merge in this
        /// class.
        /// </summary>
        private readonly GammaCommon gammaCommon = new GammaCommon();
        /// <summary>
        /// Raw bytes for each channel from the latest read, still in the device's byte layout
        /// rather than converted values. Only the three conversion helpers consume them.
        /// </summary>
        private byte[] _redGammaTable;
        private byte[] _greenGammaTable;
        private byte[] _blueGammaTable;
        /// <summary>
        /// Stores the settings as given without checks; a null or empty screenPortAddrInfo only
        /// shows up later, when GetScanBdPost fails and the read returns false.
        /// </summary>
        public GammaReadFromScan(ILCTServerBaseProxy serverProxy, string comPort, List<ScreenPortAddrInfo> screenPortAddrInfo, bool is22BitEnable, bool isMultimodeHighDepth, HDEnableMode hDEnable, GammaSource gammaSource)
        {
            _serverProxy = serverProxy;
            _comPort = comPort;
            _is22BitEnable = is22BitEnable;
            _isMultimodeHighDepth = isMultimodeHighDepth;
            _gammaSource = gammaSource;
            _hDEnable = hDEnable;
            _screenPortAddrInfo = screenPortAddrInfo;
        }

        /// <summary>
        /// Returns true and a filled table on success. Returns false when the target position
        /// cannot be built, when a read comes back null or with the wrong length, or when anything
        /// throws. On failure gammaTable is a fresh empty table from the chosen path, or null when
        /// an exception was caught, so callers should test the result before using the table.
        /// </summary>
        public bool GetGammaTableFromHardware(out GammaTable gammaTable)
        {
            // Addresses are resolved before the try block, so an exception from the address
            // mapping is not caught by this method.
            GammaAddr gammaAddr = GetGammaAddr();
            bool ret;
            try
            {
                // The order matters: the multimode high-depth test comes first, so such a display
                // is read from the scanner even when _hDEnable names a sender mode, unless the
                // source is the light table.
                if (_isMultimodeHighDepth && _gammaSource != GammaSource.LightTableGamma)
                {
                    ret = GetScanGammaTable(gammaAddr, out gammaTable);
                }
                else if (_hDEnable == HDEnableMode.SendGamma_10bit || _hDEnable == HDEnableMode.SendGamma_12bit)
                {
                    // Sender modes read three separate blocks; every other mode falls through to
                    // the scanner read below.
                    ret = GetSenderGammaTable(gammaAddr, out gammaTable);
                }
                else
                {
                    ret = GetScanGammaTable(gammaAddr, out gammaTable);
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes a false result with a null table and a logged message,
                // instead of reaching the caller.
                ret = false;
                gammaTable = null;
                SystemLogCtrl.Error(ex.Message);
            }

            return ret;
        }

        #region Private Method
        /// <summary>
        /// Reads one contiguous block of three times the table length, starting at R_Addr, and
        /// splits it into red, green and blue in that order. It converts those bytes and, when an
        /// extended address set exists, reads a second block the same way and merges it in.
        /// </summary>
        private bool GetScanGammaTable(GammaAddr gammaAddr, out GammaTable gammaTable)
        {
            gammaTable = new GammaTable();
            
            if (!GetScanBdPost(out ScanBoardPositionNew scanBdPost))
            {
                SystemLogCtrl.Error("GetScanGammaTable >> GetScanBdPost Error!");
                return false;
            }

            // The label string and the requested length go with the request; the result is
            // accepted only if its length equals the requested length exactly.
            byte[] gammaData = TGDataManager.MarsDataSend.ReceiveCommandByScanner(_serverProxy, scanBdPost, gammaAddr.R_Addr, "ReadScanGammaTable", gammaAddr.GammaTableAddrLen*3);
            if (gammaData == null || gammaData.Length != gammaAddr.GammaTableAddrLen*3)
            {
                SystemLogCtrl.Error("GetScanGammaTable >> Read scanner data Error!");
                return false;
            }
            // Split of the contiguous block: with a table length of 4, bytes 0 to 3 go to red, 4
            // to 7 to green and 8 to 11 to blue.
            _redGammaTable = new byte[gammaAddr.GammaTableAddrLen];
            _greenGammaTable = new byte[gammaAddr.GammaTableAddrLen];
            _blueGammaTable = new byte[gammaAddr.GammaTableAddrLen];
            Array.Copy(gammaData, 0, _redGammaTable, 0, gammaAddr.GammaTableAddrLen);
            Array.Copy(gammaData, gammaAddr.GammaTableAddrLen, _greenGammaTable, 0, gammaAddr.GammaTableAddrLen);
            Array.Copy(gammaData, gammaAddr.GammaTableAddrLen * 2, _blueGammaTable, 0, gammaAddr.GammaTableAddrLen);
            // The conversion uses the same test that picked the addresses: TBS tables for a
            // multimode high-depth display unless the source is the light table.
            if (_isMultimodeHighDepth && _gammaSource != GammaSource.LightTableGamma)
            {
                gammaTable = GetTBSGammaTable();
            }
            else
            {
                gammaTable = GetGammaTable();
            }
            // Only the 8-bit scanner mapping with the extended-bit flag on sets HasExAddr. This
            // second read therefore follows only the GetGammaTable conversion, never the TBS one.
            if (gammaAddr.HasExAddr)
            {
                gammaData = TGDataManager.MarsDataSend.ReceiveCommandByScanner(_serverProxy, scanBdPost, gammaAddr.R_Addr_Ex, "ReadScanGammaTableEx", gammaAddr.GammaTableAddrLen * 3);
                // If this second read fails, the method returns false, but gammaTable already
                // holds the converted primary table.
                if (gammaData == null || gammaData.Length != gammaAddr.GammaTableAddrLen * 3)
                {
                    SystemLogCtrl.Error("GetScanGammaTable >> Read scanner addr_Ex data Error!");
                    return false;
                }
                byte[] R_GammaTable_Ex = new byte[gammaAddr.GammaTableAddrLen];
                byte[] G_GammaTable_Ex = new byte[gammaAddr.GammaTableAddrLen];
                byte[] B_GammaTable_Ex = new byte[gammaAddr.GammaTableAddrLen];
                Array.Copy(gammaData, 0, R_GammaTable_Ex, 0, gammaAddr.GammaTableAddrLen);
                Array.Copy(gammaData, gammaAddr.GammaTableAddrLen, G_GammaTable_Ex, 0, gammaAddr.GammaTableAddrLen);
                Array.Copy(gammaData, gammaAddr.GammaTableAddrLen * 2, B_GammaTable_Ex, 0, gammaAddr.GammaTableAddrLen);
                // Each channel is rebuilt from two parts, the table converted from the primary
                // block and the table converted from the extended block, combined by
                // GetMegeBit8GammaTable. The extended bytes always pass through the plain
                // GetGammaTable conversion.
                gammaTable.R_GammaTable = gammaCommon.GetMegeBit8GammaTable(gammaTable.R_GammaTable, gammaCommon.GetGammaTable(R_GammaTable_Ex));
                gammaTable.G_GammaTable = gammaCommon.GetMegeBit8GammaTable(gammaTable.G_GammaTable, gammaCommon.GetGammaTable(G_GammaTable_Ex));
                gammaTable.B_GammaTable = gammaCommon.GetMegeBit8GammaTable(gammaTable.B_GammaTable, gammaCommon.GetGammaTable(B_GammaTable_Ex));
            }
            return true;
        }

        /// <summary>
        /// Issues three separate reads, one per channel address, each of exactly GammaTableAddrLen
        /// bytes. All three must arrive with that length before any conversion; otherwise the
        /// method returns false with an empty table. The green and blue requests are still sent
        /// when the red one failed, because the check comes after all three.
        /// </summary>
        private bool GetSenderGammaTable(GammaAddr gammaAddr, out GammaTable gammaTable)
        {
            gammaTable = new GammaTable();
            if (!GetScanBdPost(out ScanBoardPositionNew scanBdPost))
            {
                SystemLogCtrl.Error("GetSenderGammaTable >> GetScanBdPost Error!");
                return false;
            }
            _redGammaTable = TGDataManager.MarsDataSend.ReceiveCommandBySender(_serverProxy, scanBdPost, gammaAddr.R_Addr, "ReadScanGammaTable_R", gammaAddr.GammaTableAddrLen);
            _greenGammaTable = TGDataManager.MarsDataSend.ReceiveCommandBySender(_serverProxy, scanBdPost, gammaAddr.G_Addr, "ReadScanGammaTable_G", gammaAddr.GammaTableAddrLen);
            _blueGammaTable = TGDataManager.MarsDataSend.ReceiveCommandBySender(_serverProxy, scanBdPost, gammaAddr.B_Addr, "ReadScanGammaTable_B", gammaAddr.GammaTableAddrLen);
            if (_redGammaTable == null || _redGammaTable.Length != gammaAddr.GammaTableAddrLen || 
                _greenGammaTable == null || _greenGammaTable.Length != gammaAddr.GammaTableAddrLen || 
                _blueGammaTable == null || _blueGammaTable.Length != gammaAddr.GammaTableAddrLen)
            {
                SystemLogCtrl.Error("GetSenderGammaTable >> Read sender data Error!");
                return false;
            }
            gammaTable = GetSenderCardGammaTable();
            return true;
        }

        /// <summary>
        /// Converts the shared buffers for the scanner path. HD_4444X uses the 10-bit scanner
        /// conversion, which also takes the extended-bit flag, while every other mode uses the
        /// plain conversion.
        /// </summary>
        private GammaTable GetGammaTable()
        {
            GammaTable gammaTable = new GammaTable();
            if (_hDEnable == HDEnableMode.HD_4444X)
            {
                gammaTable.R_GammaTable = gammaCommon.GetBit10ScanGammaTable(_redGammaTable, _is22BitEnable);
                gammaTable.G_GammaTable = gammaCommon.GetBit10ScanGammaTable(_greenGammaTable, _is22BitEnable);
                gammaTable.B_GammaTable = gammaCommon.GetBit10ScanGammaTable(_blueGammaTable, _is22BitEnable);
            }
            else
            {
                gammaTable.R_GammaTable = gammaCommon.GetGammaTable(_redGammaTable);
                gammaTable.G_GammaTable = gammaCommon.GetGammaTable(_greenGammaTable);
                gammaTable.B_GammaTable = gammaCommon.GetGammaTable(_blueGammaTable);
            }
            return gammaTable;
        }

        /// <summary>
        /// Used only for multimode high-depth scanner reads, for both the 8-bit and the 10-bit TBS
        /// sources.
        /// </summary>
        private GammaTable GetTBSGammaTable()
        {
            GammaTable gammaTable = new GammaTable
            {
                R_GammaTable = gammaCommon.GetTBSGammaTable(_redGammaTable),
                G_GammaTable = gammaCommon.GetTBSGammaTable(_greenGammaTable),
                B_GammaTable = gammaCommon.GetTBSGammaTable(_blueGammaTable)
            };
            return gammaTable;
        }
        /// <summary>
        /// Only SendGamma_10bit gets the 10-bit sender conversion; SendGamma_12bit is the only
        /// other mode that reaches this method, and it takes the else branch with the plain
        /// conversion.
        /// </summary>
        private GammaTable GetSenderCardGammaTable()
        {
            GammaTable gammaTable = new GammaTable();
            if (_hDEnable == HDEnableMode.SendGamma_10bit)
            {
                gammaTable.R_GammaTable = gammaCommon.GetBit10SenderGammaTable(_redGammaTable);
                gammaTable.G_GammaTable = gammaCommon.GetBit10SenderGammaTable(_greenGammaTable);
                gammaTable.B_GammaTable = gammaCommon.GetBit10SenderGammaTable(_blueGammaTable);
            }
            else
            {
                gammaTable.R_GammaTable = gammaCommon.GetGammaTable(_redGammaTable);
                gammaTable.G_GammaTable = gammaCommon.GetGammaTable(_greenGammaTable);
                gammaTable.B_GammaTable = gammaCommon.GetGammaTable(_blueGammaTable);
            }
            return gammaTable;
        }
        /// <summary>
        /// Builds the target for every read from the stored port and the first entry of the screen
        /// port list; later entries are ignored, and the scanner board index is always 0. When the
        /// list is null or empty, it returns false, leaving a position that holds only the port
        /// name.
        /// </summary>
        private bool GetScanBdPost(out ScanBoardPositionNew scanBoardPosition)
        {
            scanBoardPosition = new ScanBoardPositionNew();
            scanBoardPosition.SelectedPortName = _comPort;

            if (_screenPortAddrInfo == null || _screenPortAddrInfo.Count == 0)
            {
                SystemLogCtrl.Error("GetScanBdPost >> screenPortAddrInfo Error!");
                return false;
            }
            scanBoardPosition.SenderIndex = _screenPortAddrInfo[0].SenderIndex;
            scanBoardPosition.PortIndex = _screenPortAddrInfo[0].PortIndex;
            scanBoardPosition.ScanBdIndex = 0;
            return true;
        }

        /// <summary>
        /// 读取的Gamma表地址
        /// </summary>
        private GammaAddr GetGammaAddr()
        {
            // Mirrors the routing in GetGammaTableFromHardware: for a multimode high-depth display
            // the TBS sources take precedence, and otherwise the _hDEnable mode decides.
            GammaAddr gammaAddr;
            if (_isMultimodeHighDepth && _gammaSource != GammaSource.LightTableGamma)
            {
                switch (_gammaSource)
                {
                    case GammaSource.TB00FTableGamma:
                        gammaAddr = GetScanTBSBit8GammaAddrInfo(_is22BitEnable);
                        break;
                    case GammaSource.TB10FTableGamma:
                        gammaAddr = GetScanTBSBit10GammaAddrInfo(_is22BitEnable);
                        break;
                    // Any other non-light-table source falls back to the 8-bit TBS addresses.
                    default:
                        gammaAddr = GetScanTBSBit8GammaAddrInfo(_is22BitEnable);
                        break;
                }

                return gammaAddr;
            }

            switch (_hDEnable)
            {
                case HDEnableMode.HD_888:
                    gammaAddr = GetScanBit8GammaAddrInfo(_is22BitEnable);
                    break;
                case HDEnableMode.SendGamma_10bit:
                    gammaAddr = GetSenderBit10GammaAddrInfo();
                    break;
                case HDEnableMode.SendGamma_12bit:
                    gammaAddr = GetSenderBit12GammaAddrInfo();
                    break;
                case HDEnableMode.HD_4444X:
                    gammaAddr = GetScanBit10GammaAddrInfo(_is22BitEnable);
                    break;
                // Modes not listed here use the same 8-bit scanner addresses as HD_888.
                default:
                    gammaAddr = GetScanBit8GammaAddrInfo(_is22BitEnable);
                    break;
            }

            return gammaAddr;
        }

        /// <summary>
        /// The extended-bit flag only switches the base addresses here, never adds an extra block,
        /// and the length is the same in both cases.
        /// </summary>
        private GammaAddr GetScanTBSBit8GammaAddrInfo(bool xbit)
        {
            GammaAddr gammaAddr = new GammaAddr();
            gammaAddr.HasExAddr = false;
            if (xbit)
            {
                gammaAddr.R_Addr = TGDataManager.AddressMappingScanner.Scanner_TBS_XbitOpenBit8GammaBase_R_Addr;
                gammaAddr.G_Addr = TGDataManager.AddressMappingScanner.Scanner_TBS_XbitOpenBit8GammaBase_G_Addr;
                gammaAddr.B_Addr = TGDataManager.AddressMappingScanner.Scanner_TBS_XbitOpenBit8GammaBase_B_Addr;
            }
            else
            {
                gammaAddr.R_Addr = TGDataManager.AddressMappingScanner.Scanner_TBS_Bit8GammaBase_R_Addr;
                gammaAddr.G_Addr = TGDataManager.AddressMappingScanner.Scanner_TBS_Bit8GammaBase_G_Addr;
                gammaAddr.B_Addr = TGDataManager.AddressMappingScanner.Scanner_TBS_Bit8GammaBase_B_Addr;
            }

            gammaAddr.GammaTableAddrLen = TGDataManager.AddressMappingScanner.Scanner_Gamma_TBS_Bit8_Len;

            return gammaAddr;
        }

        /// <summary>
        /// The 10-bit TBS source reuses the ordinary 10-bit scanner addresses and length; only the
        /// later conversion differs.
        /// </summary>
        private GammaAddr GetScanTBSBit10GammaAddrInfo(bool xbit)
        {
            return GetScanBit10GammaAddrInfo(xbit);
        }

        /// <summary>
        /// The only mapping that can set HasExAddr: with the extended-bit flag on, it fills a
        /// second address set that GetScanGammaTable reads from R_Addr_Ex and merges. The table
        /// length is the same in both cases.
        /// </summary>
        private GammaAddr GetScanBit8GammaAddrInfo(bool xbit)
        {
            GammaAddr gammaAddr = new GammaAddr();
            if (xbit)
            {
                gammaAddr.HasExAddr = true;
                //OEM22bit映射R_Addr
                gammaAddr.R_Addr = TGDataManager.AddressMappingScanner.Scanner_XbitOpenGammaBase_R_Addr;
                //OEM22bit映射G_Addr
                gammaAddr.G_Addr = TGDataManager.AddressMappingScanner.Scanner_XbitOpenGammaBase_G_Addr;
                //OEM22bit映射B_Addr
                gammaAddr.B_Addr = TGDataManager.AddressMappingScanner.Scanner_XbitOpenGammaBase_B_Addr;
                //OEM22bit映射R_Addr_Ex
                gammaAddr.R_Addr_Ex = TGDataManager.AddressMappingScanner.Scanner_XbitOpenGammaBase_REx_Addr;
                //OEM22bit映射G_Addr_Ex
                gammaAddr.G_Addr_Ex = TGDataManager.AddressMappingScanner.Scanner_XbitOpenGammaBase_GEx_Addr;
                //OEM22bit映射B_Addr_Ex
                gammaAddr.B_Addr_Ex = TGDataManager.AddressMappingScanner.Scanner_XbitOpenGammaBase_BEx_Addr;
            }
            else
            {
                gammaAddr.HasExAddr = false;
                gammaAddr.R_Addr = TGDataManager.AddressMappingScanner.Scanner_GammaBase_R_Addr;
                gammaAddr.G_Addr = TGDataManager.AddressMappingScanner.Scanner_GammaBase_G_Addr;
                gammaAddr.B_Addr = TGDataManager.AddressMappingScanner.Scanner_GammaBase_B_Addr;
            }

            gammaAddr.GammaTableAddrLen = TGDataManager.AddressMappingScanner.Scanner_Gamma_8Bit_Len;

            return gammaAddr;
        }

        /// <summary>
        /// Shared by HD_4444X and the 10-bit TBS source; this mapping never has an extended block,
        /// whichever way the flag is set.
        /// </summary>
        private GammaAddr GetScanBit10GammaAddrInfo(bool xbit)
        {
            GammaAddr gammaAddr = new GammaAddr();
            gammaAddr.HasExAddr = false;
            if (xbit)
            {
                gammaAddr.R_Addr = TGDataManager.AddressMappingScanner.Scanner_XbitOpenBit10GammaBase_R_Addr;
                gammaAddr.G_Addr = TGDataManager.AddressMappingScanner.Scanner_XbitOpenBit10GammaBase_G_Addr;
                gammaAddr.B_Addr = TGDataManager.AddressMappingScanner.Scanner_XbitOpenBit10GammaBase_B_Addr;
            }
            else
            {
                gammaAddr.R_Addr = TGDataManager.AddressMappingScanner.Scanner_Bit10GammaBase_R_Addr;
                gammaAddr.G_Addr = TGDataManager.AddressMappingScanner.Scanner_Bit10GammaBase_G_Addr;
                gammaAddr.B_Addr = TGDataManager.AddressMappingScanner.Scanner_Bit10GammaBase_B_Addr;
            }

            gammaAddr.GammaTableAddrLen = TGDataManager.AddressMappingScanner.Scanner_Gamma_10Bit_Len;

            return gammaAddr;
        }

        /// <summary>
        /// Fixed sender addresses and a length of 8192 bytes per channel, read as three separate
        /// blocks by GetSenderGammaTable, not taken from the scanner address mapping.
        /// </summary>
        private GammaAddr GetSenderBit10GammaAddrInfo()
        {
            GammaAddr gammaAddr = new GammaAddr();
            gammaAddr.HasExAddr = false;
            //OEM10bit映射R_Addr
            gammaAddr.R_Addr = 234889216;
            //OEM10bit映射G_Addr
            gammaAddr.G_Addr = 235937792;
            //OEM10bit映射B_Addr
            gammaAddr.B_Addr = 236986368;
            gammaAddr.GammaTableAddrLen = 8192;
            return gammaAddr;
        }

        /// <summary>
        /// Same shape as the 10-bit sender mapping, with its own fixed bases and the same 8192-byte
        /// length per channel. The 10-bit and 12-bit reads then differ only in the conversion
        /// GetSenderCardGammaTable applies.
        /// </summary>
        private GammaAddr GetSenderBit12GammaAddrInfo()
        {
            GammaAddr gammaAddr = new GammaAddr();
            gammaAddr.HasExAddr = false;
            //OEM12bit映射R_Addr
            gammaAddr.R_Addr = 234881024;
            //OEM12bit映射G_Addr
            gammaAddr.G_Addr = 235929600;
            //OEM12bit映射B_Addr
            gammaAddr.B_Addr = 236978176;
            gammaAddr.GammaTableAddrLen = 8192;
            return gammaAddr;
        }
        #endregion
    }
}
