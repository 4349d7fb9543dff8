// Stand-in for the outside SDK's gamma library (Nova.LCT.Common.Gamma): the gamma curve, the HDR
// curve and the conversions of the tables read back from the cards.
using System;

namespace Nova.LCT.Common.Gamma
{
    public enum GammaModel
    {
        Curve,
        /// <summary>The LS chips' strictly rising discrete curve.</summary>
        DiscreteCurve
    }

    /// <summary>Which table the screen's gamma comes from.</summary>
    public enum GammaSource
    {
        CommonGamma,
        LightTableGamma,
        TB00FTableGamma,
        TB10FTableGamma
    }

    /// <summary>A table read back from the cards, one value per entry and colour.</summary>
    public class GammaTable
    {
        public int[] R_GammaTable { get; set; }
        public int[] G_GammaTable { get; set; }
        public int[] B_GammaTable { get; set; }
    }

    public class GammaCommon
    {
        public int[] GetGammaTable(byte[] data)
        {
            throw new NotImplementedException();
        }

        public int[] GetBit10ScanGammaTable(byte[] data, bool is22BitEnable)
        {
            throw new NotImplementedException();
        }

        public int[] GetBit10SenderGammaTable(byte[] data)
        {
            throw new NotImplementedException();
        }

        public int[] GetTBSGammaTable(byte[] data)
        {
            throw new NotImplementedException();
        }

        public int[] GetMegeBit8GammaTable(int[] baseTable, int[] extendTable)
        {
            throw new NotImplementedException();
        }
    }

    public struct GammaParameter
    {
        public double gamma;
        public int input_source_bit;
        public int data_path_bit_depth;
        public int panel_bit_depth;
        public double lumratio;
        public double lowgray_set;
        public int gamma_max;
        public int low_effect;
        public int precision_gray;
        public int new_data_path_process;
        public int gamma_comp;
        public int mode_select;

        public string PrintGammaTable(int[] gammaArray)
        {
            throw new NotImplementedException();
        }
    }

    public class GainGammaTable
    {
        public bool GetGammaTable(ref int[] gammaArray, ref GammaParameter gammaParameter)
        {
            throw new NotImplementedException();
        }
    }

    public struct HdrCommonStruct
    {
        public byte bit_lens;
        public byte out_bit_lens;
        public byte mode;
        public ushort peak_luminance;
        public ushort gamma_rate;
        public byte high_light_ratio;
        public byte sce_ratio;
        public byte dark_ratio;
        public int optical_quan_max;
        public int max_cll;

        public string PrintGammaTable(int[] gammaArray)
        {
            throw new NotImplementedException();
        }
    }

    public class HDRGammaTable
    {
        public bool GetGammaTable(ref int[] gammaArray, ref HdrCommonStruct hdrParameter)
        {
            throw new NotImplementedException();
        }
    }
}
