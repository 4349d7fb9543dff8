// Stand-in for the outside SDK's receiving-card parameters (Nova.LCT.GigabitSystem.Common):
// plain data with the card's 512-byte red, green and blue gamma tables and the LS chips' blocks.
//
// The parameter block that FromArray decodes, 16 bytes, little-endian:
//   0-1  driver chip (ChipType)         2  decode type (DecodeType)   3  gamma value, ten times the gamma
//   4    flags: bit 0 22-bit mode, bit 1 18-bit mode, bit 2 18-bit gamma V2, bit 3 low-effective gamma
//        set, bit 4 the chip type says high or low effective, bit 5 high-effective chip
//   5    grey depth   6  gamma depth   7-8  max gamma value   9  start grey   10  step
//   11-14 low-grey compensation with 22-bit on and off, low-grey grade with 22-bit on and off
//   15   physical data groups
// The LS chips that read their PM data by register (LS9929, LS9935, LS9926, LS9930) get a
// property object in ChipPropey.
using Nova.LCT.GigabitSystem.ChipDataClass;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipRegisterFilter;
using Nova.LCT.GigabitSystem.ProtocolEnum;

namespace Nova.LCT.GigabitSystem.Common
{
    public class StandardLedModuleProperty
    {
        public ChipType DriverChipType { get; set; }
        public DecodeType DecType { get; set; }
    }

    public class ConfigFileVersionInfo
    {
        public string ChipLibVersion { get; set; } = "";
    }

    public class ScanBoardProperty
    {
        public StandardLedModuleProperty StandardLedModuleProp { get; set; } = new StandardLedModuleProperty();
        public ConfigFileVersionInfo ConfigFileVersion { get; set; } = new ConfigFileVersionInfo();

        /// <summary>Ten times the gamma: 28 is 2.8.</summary>
        public byte GammaValue { get; set; } = 28;
        public byte[] RedGammaTable { get; set; } = new byte[512];
        public byte[] GreenGammaTable { get; set; } = new byte[512];
        public byte[] BlueGammaTable { get; set; } = new byte[512];

        public bool Enable22BitModel { get; set; }
        public bool Enable18BitModel { get; set; }
        public bool IsSupport18BitGammaV2 { get; set; }
        /// <summary>The chip's real grey depth, used with 22-bit mode off.</summary>
        public int GrayDepth { get; set; } = 16;
        /// <summary>The chip's gamma output depth, used with 22-bit mode on.</summary>
        public int GammaDepth { get; set; } = 16;
        /// <summary>Largest table value; 0 takes the largest the output depth holds.</summary>
        public int MaxGammaValue { get; set; }
        public int AshValue { get; set; }
        public double StepValue { get; set; }

        public bool IsSetLowEffectGamma { get; set; }
        /// <summary>True when the chip type itself says whether it is high or low effective.</summary>
        public bool IsSupportIC { get; set; } = true;
        public bool IsHighIC { get; set; } = true;

        public byte LowPayXbitOpen { get; set; }
        public byte LowPayXbitClose { get; set; }
        public byte LowGrayXbitOpen { get; set; }
        public byte LowGrayXbitClose { get; set; }

        public int PhysicalDataGroupNum { get; set; }
        /// <summary>The chip's property object, for chips that read their PM data by register.</summary>
        public object ChipPropey { get; set; }

        public LS9918Data LS9918Data { get; set; } = new LS9918Data();
        public LS9960Data LS9960Data { get; set; } = new LS9960Data();
        public LS9929Data LS9929Data { get; set; } = new LS9929Data();
        public LS9935Data LS9935Data { get; set; } = new LS9935Data();
        public LS9926Data LS9926Data { get; set; } = new LS9926Data();
        public LS9930Data LS9930Data { get; set; } = new LS9930Data();

        public void FromArray(byte[] data)
        {
            ChipType chipType = (ChipType)(data[0] | (data[1] << 8));
            StandardLedModuleProp.DriverChipType = chipType;
            StandardLedModuleProp.DecType = (DecodeType)data[2];
            GammaValue = data[3];
            Enable22BitModel = (data[4] & 0x01) != 0;
            Enable18BitModel = (data[4] & 0x02) != 0;
            IsSupport18BitGammaV2 = (data[4] & 0x04) != 0;
            IsSetLowEffectGamma = (data[4] & 0x08) != 0;
            IsSupportIC = (data[4] & 0x10) != 0;
            IsHighIC = (data[4] & 0x20) != 0;
            GrayDepth = data[5];
            GammaDepth = data[6];
            MaxGammaValue = data[7] | (data[8] << 8);
            AshValue = data[9];
            StepValue = data[10];
            LowPayXbitOpen = data[11];
            LowPayXbitClose = data[12];
            LowGrayXbitOpen = data[13];
            LowGrayXbitClose = data[14];
            PhysicalDataGroupNum = data[15];
            bool isRegisterChip = chipType == ChipType.Chip_LS9929 || chipType == ChipType.Chip_LS9935 ||
                                  chipType == ChipType.Chip_LS9926 || chipType == ChipType.Chip_LS9930;
            ChipPropey = isRegisterChip ? new LSChipRegisterProperty(chipType) : null;
        }
    }
}
