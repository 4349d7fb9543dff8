// Stand-in for the outside SDK's chip data (Nova.LCT.GigabitSystem.ChipDataClass and the namespaces
// below it, ...ChipMaker, ...ProtocolEnum, ...Log and the LS99xx calculators): the LS chips' data
// blocks, the chip interfaces and property objects, what the library knows of each chip, and the log.
using System;
using System.Diagnostics;
using System.IO;
using Nova.LCT.GigabitSystem.ChipDataClass;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipInterface;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Common.Gamma;
using Nova.LCT.GigabitSystem.ProtocolEnum;

namespace Nova.LCT.GigabitSystem.ProtocolEnum
{
    /// <summary>How the module decodes its scan lines.</summary>
    public enum DecodeType
    {
        Normal,
        Decoder138
    }
}

namespace Nova.LCT.GigabitSystem.Log
{
    public static class SystemLogCtrl
    {
        public static void Error(string message)
        {
            Trace.WriteLine(message, "Error");
        }
    }
}

namespace Nova.LCT.GigabitSystem.ChipDataClass
{
    /// <summary>The PM data and gamma table that an LS chip keeps.</summary>
    public class LSChipData : ICloneable
    {
        public const int PmDataLength = 0x800;

        public byte[] PmData { get; set; } = new byte[PmDataLength];
        public byte[] GameTable { get; set; } = new byte[512];

        public object Clone()
        {
            LSChipData clone = (LSChipData)MemberwiseClone();
            clone.PmData = (byte[])PmData.Clone();
            clone.GameTable = (byte[])GameTable.Clone();
            return clone;
        }

        public void CopyTo(LSChipData target)
        {
            Array.Copy(PmData, target.PmData, PmData.Length);
            Array.Copy(GameTable, target.GameTable, GameTable.Length);
        }
    }

    public class LS9918Data : LSChipData
    {
        public int GammaMaxValue { get; set; }
        public int GammaStartValue { get; set; }
        public double GammaShift { get; set; }
    }

    public class LS9960Data : LSChipData
    {
        public int MaxGamaValue { get; set; }
        public int MinGamaValue { get; set; }
        public double GammaStepupLength { get; set; }
    }

    public class LS9929Data : LSChipData
    {
    }

    public class LS9935Data : LSChipData
    {
    }

    public class LS9926Data : LSChipData
    {
    }

    public class LS9930Data : LSChipData
    {
    }

    /// <summary>
    /// Works out an LS chip's configuration over a copy of its data block. The stand-in keeps the
    /// chip's registers as its PM data, with the module's decode type in register 0 and the port
    /// phase (the module's data groups) in register 1.
    /// </summary>
    public abstract class LSSpecialParamterCaculate
    {
        private byte[] _registers;

        protected abstract LSChipData ChipData { get; }

        public void ReadParamaters(bool isFromDevice, DecodeType decodeType)
        {
            _registers = (byte[])ChipData.PmData.Clone();
            _registers[0] = (byte)decodeType;
        }

        public void UpdateNovaPortPhase(int physicalDataGroupNum)
        {
            _registers[1] = (byte)physicalDataGroupNum;
        }

        /// <summary>With isDefault, every register but the decode type and the phase goes back to 0.</summary>
        public void Initailize(bool isDefault)
        {
            if (isDefault)
            {
                Array.Clear(_registers, 2, _registers.Length - 2);
            }
        }

        /// <summary>With isToData, the registers go back to the data block's PM data.</summary>
        public void UpdateParamaters(bool isToData)
        {
            if (isToData)
            {
                Array.Copy(_registers, ChipData.PmData, _registers.Length);
            }
        }
    }
}

namespace Nova.LCT.GigabitSystem.LS9929Caculater
{
    public class LS9929SpecialParamterCaculate : LSSpecialParamterCaculate
    {
        public LS9929Data ls9929Data;

        protected override LSChipData ChipData
        {
            get { return ls9929Data; }
        }
    }
}

namespace Nova.LCT.GigabitSystem.LS9935Caculater
{
    public class LS9935SpecialParamterCaculate : LSSpecialParamterCaculate
    {
        public LS9935Data ls9935Data;

        protected override LSChipData ChipData
        {
            get { return ls9935Data; }
        }
    }
}

namespace Nova.LCT.GigabitSystem.LS9926Caculater
{
    public class LS9926SpecialParamterCaculate : LSSpecialParamterCaculate
    {
        public LS9926Data ls9926Data;

        protected override LSChipData ChipData
        {
            get { return ls9926Data; }
        }
    }
}

namespace Nova.LCT.GigabitSystem.LS9930Caculater
{
    public class LS9930SpecialParamterCaculate : LSSpecialParamterCaculate
    {
        public LS9930Data ls9930Data;

        protected override LSChipData ChipData
        {
            get { return ls9930Data; }
        }
    }
}

namespace Nova.LCT.GigabitSystem.ChipDataClass.ChipInterface
{
    public interface IChipScannerConfigData
    {
        /// <summary>Writes the board's red, green or blue table (red when neither flag is set) to
        /// the file and returns its path.</summary>
        string GetGammaTableCreateFile(bool isGreen, bool isBlue, string fileName, ScanBoardProperty scanBoardProp);
    }

    /// <summary>A chip that reads its PM data from a register of the receiving card.</summary>
    public interface ILSChipParamRegistor
    {
        int ReadPMDataLen { get; }
        uint ReadPMDataRegisterAddr { get; }
        void FromLSChipPMDataBytes(byte[] data, DecodeType decodeType);
        void RefreshScanBoardProperty(ref ScanBoardProperty scanBoardProp);
    }

    /// <summary>A chip with a special register group.</summary>
    public interface ISpecialGroupRegistor
    {
        void FromSpecialGroupBytes(byte[] data);
    }
}

namespace Nova.LCT.GigabitSystem.ChipDataClass.ChipRegisterFilter
{
    /// <summary>
    /// Property object of an LS chip that reads its PM data by register (0x02300000 on the
    /// receiving card) and has a special register group. The stand-in's PM bytes do not depend on
    /// the decode type.
    /// </summary>
    public class LSChipRegisterProperty : ILSChipParamRegistor, ISpecialGroupRegistor
    {
        private byte[] _pmData = new byte[0];

        public LSChipRegisterProperty(ChipType chipType)
        {
            ChipType = chipType;
        }

        public ChipType ChipType { get; }

        /// <summary>The special register group last read.</summary>
        public byte[] SpecialGroupData { get; private set; }

        public int ReadPMDataLen
        {
            get { return LSChipData.PmDataLength; }
        }

        public uint ReadPMDataRegisterAddr
        {
            get { return 0x02300000; }
        }

        public void FromLSChipPMDataBytes(byte[] data, DecodeType decodeType)
        {
            _pmData = data;
        }

        /// <summary>Puts the PM data read into the board's data block for this chip.</summary>
        public void RefreshScanBoardProperty(ref ScanBoardProperty scanBoardProp)
        {
            LSChipData chipData = ChipType == ChipType.Chip_LS9929 ? scanBoardProp.LS9929Data
                : ChipType == ChipType.Chip_LS9935 ? scanBoardProp.LS9935Data
                : ChipType == ChipType.Chip_LS9926 ? (LSChipData)scanBoardProp.LS9926Data : scanBoardProp.LS9930Data;
            Array.Copy(_pmData, chipData.PmData, Math.Min(_pmData.Length, chipData.PmData.Length));
        }

        public void FromSpecialGroupBytes(byte[] data)
        {
            SpecialGroupData = data;
        }
    }
}

namespace Nova.LCT.GigabitSystem.ChipMaker
{
    public class ChipInfo
    {
        public string ChipName { get; set; }
        public bool IsAutoGamma { get; set; }
        public GammaModel GammaAlgorithmModel { get; set; }
    }

    /// <summary>What the library knows of a few chips; null for the rest.</summary>
    public static class ChipDataMaker
    {
        public static ChipInfo GetChipInfo(ChipType chipType)
        {
            switch (chipType)
            {
                case ChipType.Chip_AutoGamma:
                    return new ChipInfo { ChipName = chipType.ToString(), IsAutoGamma = true, GammaAlgorithmModel = GammaModel.Curve };
                case ChipType.Chip_DiscreteCurve:
                case ChipType.Chip_LS9918:
                case ChipType.Chip_LS9960:
                case ChipType.Chip_LS9929:
                case ChipType.Chip_LS9935:
                case ChipType.Chip_LS9926:
                case ChipType.Chip_LS9930:
                    return new ChipInfo { ChipName = chipType.ToString(), GammaAlgorithmModel = GammaModel.DiscreteCurve };
                default:
                    return null;
            }
        }

        /// <summary>The config data of an auto-gamma chip, which keeps its own table; null for other chips.</summary>
        public static object GetChipScannerConfigDataBase(ChipType chipType, string chipLibVersion)
        {
            return chipType == ChipType.Chip_AutoGamma ? new AutoGammaChipConfigData() : null;
        }

        private class AutoGammaChipConfigData : IChipScannerConfigData
        {
            public string GetGammaTableCreateFile(bool isGreen, bool isBlue, string fileName, ScanBoardProperty scanBoardProp)
            {
                File.WriteAllBytes(fileName, isBlue ? scanBoardProp.BlueGammaTable
                    : isGreen ? scanBoardProp.GreenGammaTable : scanBoardProp.RedGammaTable);
                return fileName;
            }
        }
    }
}
