// Stand-in for the outside SDK's gamma library (Nova.LCT.Common.Gamma): the gamma curve, the HDR
// curve and the conversions of the tables read back from the cards.
//
// Table layouts, all little-endian:
// - plain (8-bit receiving-card and 12-bit sending-card tables): one 16-bit word per entry;
// - 10-bit receiving card: one 32-bit word per entry, of which the low 16 bits count with 22-bit
//   mode off and the low 22 bits with it on;
// - 10-bit sending card: 4096 16-bit words, each of the 1024 entries standing in four words in a
//   row (the card's 12-bit input steps), so every fourth word is an entry;
// - TBS: one 32-bit word per entry;
// - 8-bit with 22-bit mode on: the low 16 bits of each entry in the base table, the bits above in
//   the extended table, each a plain table.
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
            return Words(data, 2, 1);
        }

        public int[] GetBit10ScanGammaTable(byte[] data, bool is22BitEnable)
        {
            int mask = is22BitEnable ? 0x3FFFFF : 0xFFFF;
            return Array.ConvertAll(Words(data, 4, 1), value => value & mask);
        }

        public int[] GetBit10SenderGammaTable(byte[] data)
        {
            return Words(data, 2, 4);
        }

        public int[] GetTBSGammaTable(byte[] data)
        {
            return Words(data, 4, 1);
        }

        public int[] GetMegeBit8GammaTable(int[] baseTable, int[] extendTable)
        {
            int[] table = new int[baseTable.Length];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = baseTable[i] | (extendTable[i] << 16);
            }
            return table;
        }

        /// <summary>Every stride-th little-endian word of wordBytes bytes.</summary>
        private static int[] Words(byte[] data, int wordBytes, int stride)
        {
            int[] table = new int[data.Length / (wordBytes * stride)];
            for (int i = 0; i < table.Length; i++)
            {
                for (int b = 0; b < wordBytes; b++)
                {
                    table[i] |= data[i * wordBytes * stride + b] << (8 * b);
                }
            }
            return table;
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

        public override string ToString()
        {
            return string.Format("gamma={0} input_source_bit={1} data_path_bit_depth={2} panel_bit_depth={3} " +
                "lumratio={4} lowgray_set={5} gamma_max={6} low_effect={7} precision_gray={8} " +
                "new_data_path_process={9} gamma_comp={10} mode_select={11}", gamma, input_source_bit,
                data_path_bit_depth, panel_bit_depth, lumratio, lowgray_set, gamma_max, low_effect, precision_gray,
                new_data_path_process, gamma_comp, mode_select);
        }

        public string PrintGammaTable(int[] gammaArray)
        {
            return gammaArray == null ? "" : string.Join(",", gammaArray);
        }
    }

    /// <summary>
    /// The gamma curve: 2^input_source_bit entries rising from 0 to max, where max is gamma_max
    /// (0: the largest value of data_path_bit_depth bits, which also caps it) times lumratio,
    /// truncated to a whole value.
    /// mode_select 0: entry i = max * (i/(n-1))^gamma, raised to at least the low-grey line
    /// lowgray_set * max * i/(n-1), plus gamma_comp on every entry above 0, capped at max.
    /// mode_select 1 (the LS chips' discrete curve): entry i above 0 = gamma_comp (the start grey)
    /// + (max - gamma_comp) * (i/(n-1))^gamma, and at least lowgray_set (the step, at least 1)
    /// above the entry before, so the curve rises strictly; it must end at or below max.
    /// new_data_path_process 1 rounds each entry to the nearest whole value, 0 truncates. With
    /// precision_gray 0 and a panel shallower than the data path, entries are cut to the panel's
    /// steps. low_effect 1 inverts the table within the data path's range.
    /// </summary>
    public class GainGammaTable
    {
        public bool GetGammaTable(ref int[] gammaArray, ref GammaParameter gammaParameter)
        {
            GammaParameter p = gammaParameter;
            if (p.gamma <= 0 || p.input_source_bit < 1 || p.input_source_bit > 16 || p.data_path_bit_depth < 1 ||
                p.data_path_bit_depth > 24 || p.panel_bit_depth < 1 || p.panel_bit_depth > 24 || p.lumratio <= 0 ||
                p.lumratio > 1 || p.lowgray_set < 0 || p.gamma_max < 0 || p.gamma_comp < 0 ||
                (p.mode_select != 0 && p.mode_select != 1))
            {
                return false;
            }
            int n = 1 << p.input_source_bit;
            int full = (1 << p.data_path_bit_depth) - 1;
            int max = (int)((p.gamma_max > 0 ? Math.Min(p.gamma_max, full) : full) * p.lumratio);
            if (p.gamma_comp > max)
            {
                return false;
            }
            int[] table = new int[n];
            for (int i = 1; i < n; i++)
            {
                double x = (double)i / (n - 1);
                if (p.mode_select == 1)
                {
                    int value = ToWhole(p.gamma_comp + (max - p.gamma_comp) * Math.Pow(x, p.gamma), p);
                    table[i] = Math.Max(value, table[i - 1] + Math.Max(1, ToWhole(p.lowgray_set, p)));
                }
                else
                {
                    double value = Math.Max(max * Math.Pow(x, p.gamma), p.lowgray_set * max * x) + p.gamma_comp;
                    table[i] = Math.Min(ToWhole(value, p), max);
                }
            }
            if (table[n - 1] > max)
            {
                return false;
            }
            int panelStep = 1 << Math.Max(0, p.data_path_bit_depth - p.panel_bit_depth);
            for (int i = 0; i < n; i++)
            {
                if (p.precision_gray == 0)
                {
                    table[i] = table[i] / panelStep * panelStep;
                }
                if (p.low_effect == 1)
                {
                    table[i] = full - table[i];
                }
            }
            gammaArray = table;
            return true;
        }

        private static int ToWhole(double value, GammaParameter p)
        {
            return (int)(p.new_data_path_process == 1 ? Math.Round(value, MidpointRounding.AwayFromZero) : Math.Floor(value));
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

        public override string ToString()
        {
            return string.Format("mode={0} bit_lens={1} out_bit_lens={2} peak_luminance={3} gamma_rate={4} " +
                "high_light_ratio={5} sce_ratio={6} dark_ratio={7} max_cll={8} optical_quan_max={9}", mode, bit_lens,
                out_bit_lens, peak_luminance, gamma_rate, high_light_ratio, sce_ratio, dark_ratio, max_cll,
                optical_quan_max);
        }

        public string PrintGammaTable(int[] gammaArray)
        {
            return gammaArray == null ? "" : string.Join(",", gammaArray);
        }
    }

    /// <summary>
    /// The HDR table: 2^bit_lens entries, each code decoded by the PQ curve (SMPTE ST 2084) to a
    /// luminance L in nits, mapped to the display's peak_luminance: mode 0 clips L at the peak,
    /// mode 1 scales max_cll to the peak, mode 2 keeps L up to the knee
    /// peak * sce_ratio / (sce_ratio + high_light_ratio) and scales the range from the knee to
    /// max_cll into the range from the knee to the peak; all clip at the peak. The result, as a
    /// share of the peak, is encoded with 1 / (gamma_rate / 100), quantised to out_bit_lens bits
    /// and scaled so that the top code gives optical_quan_max.
    /// </summary>
    public class HDRGammaTable
    {
        public bool GetGammaTable(ref int[] gammaArray, ref HdrCommonStruct hdrParameter)
        {
            HdrCommonStruct p = hdrParameter;
            double peak = p.peak_luminance;
            double knee = p.sce_ratio + p.high_light_ratio == 0 ? 0 : peak * p.sce_ratio / (p.sce_ratio + p.high_light_ratio);
            if ((p.bit_lens != 10 && p.bit_lens != 16) || (p.out_bit_lens != 10 && p.out_bit_lens != 12) ||
                p.gamma_rate < 110 || p.gamma_rate > 310 || p.mode > 2 || peak <= 0 || p.max_cll <= 0 ||
                p.optical_quan_max <= 0 || (p.mode == 2 && p.max_cll <= knee))
            {
                return false;
            }
            int n = 1 << p.bit_lens;
            int outMax = (1 << p.out_bit_lens) - 1;
            int[] table = new int[n];
            for (int i = 0; i < n; i++)
            {
                double l = PqToNits((double)i / (n - 1));
                double shown = p.mode == 0 ? l
                    : p.mode == 1 ? l * peak / p.max_cll
                    : l <= knee ? l : knee + (l - knee) * (peak - knee) / (p.max_cll - knee);
                double code = Math.Round(Math.Pow(Math.Min(shown, peak) / peak, 100.0 / p.gamma_rate) * outMax);
                table[i] = (int)Math.Round(code * p.optical_quan_max / outMax);
            }
            gammaArray = table;
            return true;
        }

        /// <summary>The PQ EOTF: a code value from 0 to 1 to nits, up to 10000.</summary>
        private static double PqToNits(double code)
        {
            const double m1 = 2610.0 / 16384, m2 = 2523.0 / 4096 * 128;
            const double c1 = 3424.0 / 4096, c2 = 2413.0 / 4096 * 32, c3 = 2392.0 / 4096 * 32;
            double e = Math.Pow(code, 1 / m2);
            return 10000 * Math.Pow(Math.Max(e - c1, 0) / (c2 - c3 * e), 1 / m1);
        }
    }
}
