/*
 * Carries the result of reading a scan board's parameters: a success flag, the request package
 * that was answered, the board property and up to six gamma tables. Three constructors fill
 * progressively more of these fields, and none of them validates or copies its arguments. Any
 * field a constructor skips keeps its initializer. Unsupplied colour and extended tables therefore
 * read back as zero-filled 512-byte arrays, and unset references read back as null.
 */
using System;
using Nova.LCT.GigabitSystem.Common;
using Nova.Message.Common;
namespace GammaCoreProcess
{
    public class ReadScanBoardParametersCompleteArgs : EventArgs
    {
        private readonly PackageBase _request;
        /// <summary>
        /// Unlike the other five tables, this one has no initializer, so it holds whatever the
        /// caller passed, possibly null, and its length is not fixed.
        /// </summary>
        private readonly byte[] _gammaTable;
        /// <summary>
        /// These zeroed 512-byte arrays are only defaults. A constructor that receives a table
        /// replaces the reference rather than filling this array.
        /// </summary>
        private readonly byte[] _greenGammaTable = new byte[512];
        private readonly byte[] _blueGammaTable = new byte[512];
        private readonly ScanBoardProperty _scanBoardProp;

        private readonly byte[] _extendGammaTable = new byte[512];
        private readonly byte[] _extendGreenGammaTable = new byte[512];
        private readonly byte[] _extendBlueGammaTable = new byte[512];
        private readonly bool _isReadSuccess;
        public PackageBase Request
        {
            get { return _request; }
        }
        public ScanBoardProperty ScanBoardProp
        {
            get { return _scanBoardProp; }
        }
        /// <summary>
        /// Returns the stored array itself, so changes made through it are seen by every holder of
        /// this instance.
        /// </summary>
        public byte[] GammaTable
        {
            get { return _gammaTable; }
        }
        public byte[] GreenGammaTable
        {
            get { return _greenGammaTable; }
        }
        public byte[] BlueGammaTable
        {
            get { return _blueGammaTable; }
        }
        public byte[] ExtendGammaTable
        {
            get { return _extendGammaTable; }
        }
        public byte[] ExtendGreenGammaTable
        {
            get { return _extendGreenGammaTable; }
        }
        public byte[] ExtendBlueGammaTable
        {
            get { return _extendBlueGammaTable; }
        }
        /// <summary>
        /// Set from the constructor argument alone. The tables are stored whether it is true or
        /// false.
        /// </summary>
        public bool IsReadSuccess
        {
            get { return _isReadSuccess; }
        }
        /// <summary>
        /// Sets only the main table. The green, blue and extended tables stay as zeroed 512-byte
        /// defaults, and ScanBoardProp stays null.
        /// </summary>
        public ReadScanBoardParametersCompleteArgs(bool bReadSuccess, PackageBase request, byte[] gammaTable)
        {
            _isReadSuccess = bReadSuccess;
            _request = request;
            _gammaTable = gammaTable;
        }

        /// <summary>
        /// A null green or blue argument overwrites the default array, so the matching property
        /// then returns null.
        /// </summary>
        public ReadScanBoardParametersCompleteArgs(bool bReadSuccess, PackageBase request, byte[] gammaTable, byte[] greenGammaTable, byte[] blueGammaTable)
        {
            _isReadSuccess = bReadSuccess;
            _request = request;
            _gammaTable = gammaTable;
            _greenGammaTable = greenGammaTable;
            _blueGammaTable = blueGammaTable;
        }

        /// <summary>
        /// This is the only overload that sets ScanBoardProp and the extended tables, and each is
        /// stored as given.
        /// </summary>
        public ReadScanBoardParametersCompleteArgs(bool bReadSuccess, PackageBase request, ScanBoardProperty scanBdProp, byte[] gammaTable, byte[] greenGammaTable, byte[] blueGammaTable, byte[] extendGammaTable, byte[] extendGreenGammaTable, byte[] extendBlueGammaTable)
        {
            _isReadSuccess = bReadSuccess;
            _request = request;
            _gammaTable = gammaTable;
            _greenGammaTable = greenGammaTable;
            _blueGammaTable = blueGammaTable;
            _scanBoardProp = scanBdProp;
            _extendGammaTable = extendGammaTable;
            _extendGreenGammaTable = extendGreenGammaTable;
            _extendBlueGammaTable = extendBlueGammaTable;
        }
    }
}
