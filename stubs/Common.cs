// Stand-in for the outside SDK's common system types (Nova.LCT.GigabitSystem.Common): chip and mode
// enums, fixed values, the screen's port addresses and the gamma table helpers.
using System;
using System.IO;
using Nova.LCT.Common.Gamma;

namespace Nova.LCT.GigabitSystem.Common
{
    /// <summary>Driver chips of a module. The first four stand for chip families that differ in how
    /// their gamma table is made; the LS chips are named by the library.</summary>
    public enum ChipType
    {
        Chip_Common,
        Chip_LowEffective,
        Chip_AutoGamma,
        Chip_DiscreteCurve,
        Chip_LS9918,
        Chip_LS9960,
        Chip_LS9929,
        Chip_LS9935,
        Chip_LS9926,
        Chip_LS9930
    }

    public enum ChipEffectiveType
    {
        HighEffective,
        LowEffective
    }

    public enum DistrubutedModel
    {
        Single,
        DistrubutedTwo
    }

    /// <summary>
    /// Where the gamma goes and at what depth. Each mode has two spellings, one used when sending
    /// and one when reading back, so both take the same value.
    /// </summary>
    public enum HDEnableMode
    {
        /// <summary>Receiving card, 8-bit tables.</summary>
        HD_888,
        /// <summary>Receiving card, 10-bit tables.</summary>
        HD_4444X,
        /// <summary>Sending card, 10-bit tables.</summary>
        SendGamma_10bit,
        /// <summary>Sending card, 12-bit tables.</summary>
        SendGamma_12bit,
        SCAN = HD_888,
        SCAN10 = HD_4444X,
        HD10 = SendGamma_10bit,
        HD12 = SendGamma_12bit
    }

    /// <summary>Files that the caller writes its tables to before sending; their folder is made here.</summary>
    public static class ConstValue
    {
        public static readonly string TEMP_FOLDER =
            Path.Combine(Path.GetTempPath(), "GammaCoreProcess") + Path.DirectorySeparatorChar;
        public static readonly string TEMP_GAMMA_FILE = TEMP_FOLDER + "Gamma.bin";
        public static readonly string TEMP_GREEN_GAMMA_FILE = TEMP_FOLDER + "GreenGamma.bin";
        public static readonly string TEMP_BLUE_GAMMA_FILE = TEMP_FOLDER + "BlueGamma.bin";
        public static readonly string TEMP_EXTEND_GAMMA_FILE = TEMP_FOLDER + "ExtendGamma.bin";
        public static readonly string TEMP_EXTEND_GREEN_GAMMA_FILE = TEMP_FOLDER + "ExtendGreenGamma.bin";
        public static readonly string TEMP_EXTEND_BLUE_GAMMA_FILE = TEMP_FOLDER + "ExtendBlueGamma.bin";
        public static readonly string TEMP_10BITGAMMA_FILE = TEMP_FOLDER + "10BitGamma.bin";
        public static readonly string TEMP_GREEN_10BITGAMMA_FILE = TEMP_FOLDER + "Green10BitGamma.bin";
        public static readonly string TEMP_BLUE_10BITGAMMA_FILE = TEMP_FOLDER + "Blue10BitGamma.bin";
        public static readonly string TEMP_12BITGAMMA_FILE = TEMP_FOLDER + "12BitGamma.bin";
        public static readonly string TEMP_GREEN_12BITGAMMA_FILE = TEMP_FOLDER + "Green12BitGamma.bin";
        public static readonly string TEMP_BLUE_12BITGAMMA_FILE = TEMP_FOLDER + "Blue12BitGamma.bin";

        static ConstValue()
        {
            Directory.CreateDirectory(TEMP_FOLDER);
        }
    }

    /// <summary>Timeouts in milliseconds.</summary>
    public static class CommandTimeOut
    {
        public const int SENDER_SIMPLYCOMMAND_TIMEOUT = 1000;
        public const int SENDER_SIMPLYFILE_TIMEOUT = 5000;
    }

    public static class SystemAddress
    {
        /// <summary>Receiving-card index that addresses every card on an output port.</summary>
        public const ushort SCANBOARD_BROADCAST_ADDRESS = 0xFFFF;
    }

    /// <summary>One output port of a sending card that the screen uses.</summary>
    public class ScreenPortAddrInfo
    {
        public byte SenderIndex { get; set; }
        public byte PortIndex { get; set; }
    }

    public static class CustomTransform
    {
        public static ChipEffectiveType GetChipEffectiveType(ChipType chipType)
        {
            return chipType == ChipType.Chip_LowEffective ? ChipEffectiveType.LowEffective : ChipEffectiveType.HighEffective;
        }

        /// <summary>An extended table holds the bits of each 22-bit entry above the low 16: 256
        /// words, each below 64.</summary>
        public static bool CheckExtendGammaIsValid(byte[] extendGammaTable)
        {
            return extendGammaTable.Length == 512 &&
                   Array.TrueForAll(new GammaCommon().GetGammaTable(extendGammaTable), value => value < 64);
        }
    }

    /// <summary>A table as a card holds it: each value a 16-bit little-endian word.</summary>
    public static class GammaTableInfo
    {
        public static byte[] GetGammaTableValue(int[] gammaArray)
        {
            byte[] table = new byte[gammaArray.Length * 2];
            for (int i = 0; i < gammaArray.Length; i++)
            {
                table[2 * i] = (byte)gammaArray[i];
                table[2 * i + 1] = (byte)(gammaArray[i] >> 8);
            }
            return table;
        }

        public static int[] GetGammaIntArray(string fileName)
        {
            return new GammaCommon().GetGammaTable(File.ReadAllBytes(fileName));
        }
    }
}
