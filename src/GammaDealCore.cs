/*
 * Builds integer gamma lookup tables for a scan board's driver chip from the settings held in a
 * ScanBoardProperty. The public GenerateGammaTable overloads and their siblings fix the video
 * source depth, send way, brightness ratio, low-gray grade and high/low effective type, and most
 * of them then call GetGammaTableBase. GetGammaTableBase picks one of three sources: a table read
 * from the chip's config data when the chip is marked auto-gamma, the LS path for the two old LS
 * chip types or discrete-curve chips outside 22-bit mode, or the normal path. The LS and normal
 * paths both end in GenerateGammaTable_Core, which fills a GammaParameter and lets GainGammaTable
 * compute the array. Shared helpers derive the low-gray values, the 18-bit depth widening and the
 * scaled gamma maximum from the board. Some entry points write back into the board object
 * (Enable22BitModel, GammaValue, color tables), so later calls see those values. HDR tables have a
 * separate entry point built on HDRGammaTable.
 */
using Nova.LCT.Common.Gamma;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipInterface;
using Nova.LCT.GigabitSystem.ChipMaker;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Log;
using System;
using System.IO;
using System.Windows.Forms;
namespace GammaCoreProcess
{
    /// <summary>
    /// Static class with no fields of its own; calls affect each other only through values that
    /// some public methods write back into the ScanBoardProperty they receive.
    /// </summary>
    public static class GammaDealCore
    {
        /// <summary>
        /// perase里面调用
        /// </summary>
        /// <param name="scanBoardProp"></param>
        /// <param name="isLow"></param>
        /// <returns></returns>
        public static byte[] GenerateGammaTable(ScanBoardProperty scanBoardProp, bool isLow = false, bool isLowEnable = true)
        {
            // Stays null when generation fails, and in that case the board's three color tables
            // are left as they were.
            byte[] gammaTable = null;
            int[] gammaArray;

            ChipEffectiveType effectiveType;
            // With isLowEnable the caller's isLow picks the effective type; otherwise the board
            // settings decide through GetChipEffectiveType. Either way isEffective=true is passed
            // below, so this choice replaces the one GetNormalGamma would derive itself.
            if (isLowEnable)
            {
                effectiveType = isLow ? ChipEffectiveType.LowEffective : ChipEffectiveType.HighEffective;
            }
            else
            {
                //对低/高有效的G530等芯片  切换在上下广播时，优先取GetChipEffectiveType的值
                effectiveType = GetChipEffectiveType(scanBoardProp);
            }
            //LS芯片的获取gamma表需要走专属逻辑
            if (GetGammaTableBase(out gammaArray, scanBoardProp, scanBoardProp.GammaValue, 8, false, 1, -1, true, effectiveType))
            {
                // The int array is converted to the byte layout stored on the board, and the same
                // bytes go to red, green and blue. Each color table must be at least this long, or
                // Array.Copy throws.
                gammaTable = GammaTableInfo.GetGammaTableValue(gammaArray);
                Array.Copy(gammaTable, scanBoardProp.RedGammaTable, gammaTable.Length);
                Array.Copy(gammaTable, scanBoardProp.GreenGammaTable, gammaTable.Length);
                Array.Copy(gammaTable, scanBoardProp.BlueGammaTable, gammaTable.Length);
            }
            return gammaTable;
        }

        /// <summary>
        /// 获取gamma数组（端点自校正与播控透传接口）
        /// </summary>
        /// <param name="gammaArray">gamma表</param>
        /// <param name="xbit">是否开启扩采模式</param>
        /// <param name="scanBoardProp">系统参数类</param>
        /// <param name="gammaValue">伽玛系数值</param>
        /// <param name="videoSource">视频源位深</param>
        /// <param name="lowgray_set">低灰拉伸档位</param>
        /// <param name="lumratio">亮度衰减系数</param>
        /// <param name="distrubuted">工作模式</param>
        /// <returns></returns>
        public static bool GenerateGammaTable(out int[] gammaArray, bool xbit, ScanBoardProperty scanBoardProp, byte gammaValue, int videoSource, int lowgray_set, double lumratio = 1, DistrubutedModel distrubuted = DistrubutedModel.DistrubutedTwo)
        {
            SystemLogCtrl.Error("获取gamma表开始");
            // The extended-sampling flag is written into the board object before dispatch and
            // stays set after the call. It decides the LS-versus-normal branch in
            // GetGammaTableBase and the depths chosen in GetNormalGamma.
            scanBoardProp.Enable22BitModel = xbit;
            // Only DistrubutedModel.Single selects the new send way, which makes GetNormalGamma
            // fix the output depth at 24 bits. The LS and self-gamma paths ignore this flag.
            bool sendWay = distrubuted == DistrubutedModel.Single;
            bool isGetGammaOK = GetGammaTableBase(out gammaArray, scanBoardProp, gammaValue, videoSource, sendWay, lumratio, lowgray_set, false, ChipEffectiveType.HighEffective);
            SystemLogCtrl.Error(string.Format("获取gamma表结束【{0}】", isGetGammaOK));
            return isGetGammaOK;
        }

        /// <summary>
        /// 透传获取gamma表，传入2053来获取gamma表
        /// </summary>
        /// <param name="gammaArray"></param>
        /// <param name="scanBoardProp"></param>
        /// <param name="videoSource"></param>
        /// <param name="lumratio"></param>
        /// <returns></returns>
        public static bool GenerateGammaTable(out int[] gammaArray, ScanBoardProperty scanBoardProp, int videoSource, double lumratio = 1)
        {
            // Uses the board's own GammaValue, keeps the board low-gray slope (-1) and passes
            // isEffective=false, so GetNormalGamma takes the effective type from the board rather
            // than the HighEffective given here.
            SystemLogCtrl.Error("获取gamma表(2053芯片获取gamma)开始");
            //生成出来的GAMMA表后面会发给不同芯片，根据该芯片是高/低有效选择GAMMA表。比如G350,2038是高有效，而2055则是低有效；（一般配置文件会定义ChipEffectiveType字段，pageData里面的值指的就是该字段）
            bool isGetGammaOK = GetGammaTableBase(out gammaArray, scanBoardProp, scanBoardProp.GammaValue, videoSource, false, lumratio, -1, false, ChipEffectiveType.HighEffective);
            SystemLogCtrl.Error(string.Format("获取gamma表(2053芯片获取gamma)结束【{0}】", isGetGammaOK));
            return isGetGammaOK;
        }

        /// <summary>
        /// 透传使用
        /// </summary>
        /// <param name="gammaArray"></param>
        /// <param name="scanBoardProp"></param>
        /// <param name="videoSource"></param>
        /// <param name="gammaValue"></param>
        /// <param name="lumratio"></param>
        /// <returns></returns>
        public static bool GenerateGammaTable(out int[] gammaArray, ScanBoardProperty scanBoardProp, int videoSource, float gammaValue, double lumratio = 1)
        {
            SystemLogCtrl.Error("获取gamma表(自动亮度)开始");
            // The byte cast drops the fraction, so 22.7 becomes 22, which GetNormalGamma later
            // divides by 10 into a gamma of 2.2.
            bool isGetGammaOK = GetGammaTableBase(out gammaArray, scanBoardProp, (byte)gammaValue, videoSource, false, lumratio, -1, false, ChipEffectiveType.HighEffective);
            SystemLogCtrl.Error(string.Format("获取gamma表(自动亮度)结束【{0}】", isGetGammaOK));
            return isGetGammaOK;
        }

        /// <summary>
        /// for 透传设置gamma表
        /// </summary>
        /// <param name="gammaArray"></param>
        /// <param name="scanBoardProp"></param>
        /// <returns></returns>
        public static bool GenerateGammaTable(out int[] gammaArray, ScanBoardProperty scanBoardProp)
        {
            SystemLogCtrl.Error("获取gamma表(接收卡3)开始");
            // Fixed 8-bit video source, brightness ratio 1 and the old send way, with gamma and
            // low-gray values taken from the board.
            bool isGetGammaOK = GetGammaTableBase(out gammaArray, scanBoardProp, scanBoardProp.GammaValue, 8, false, 1, -1, false, ChipEffectiveType.HighEffective);
            SystemLogCtrl.Error(string.Format("获取gamma表(接收卡3)结束【{0}】", isGetGammaOK));
            return isGetGammaOK;
        }


        //端点自校正
        public static bool GenerateGammaTable(out int[] gammaArray, ScanBoardProperty scanBoardProp, bool isLow)
        {
            // This overload calls GenerateGammaTable_Core directly, so auto-gamma and LS chips get
            // no special path here, and isLow alone sets the effective type.
            ChipEffectiveType effectiveType = isLow ? ChipEffectiveType.LowEffective : ChipEffectiveType.HighEffective;
            // GammaValue holds ten times the gamma, e.g. 28 gives 2.8.
            float gamma = scanBoardProp.GammaValue / 10f;
            int grayDepth = scanBoardProp.Enable22BitModel ? 18 : 16;
            int videoSource = scanBoardProp.Enable22BitModel ? scanBoardProp.GammaDepth : scanBoardProp.GrayDepth;

            byte lowPayValue;
            double low_GreySet;
            GetLowParamValue(scanBoardProp, out lowPayValue, out low_GreySet);

            int maxgamma;
            int grayDepthTransfor;
            // May widen the board depth by up to two bits and scale the gamma maximum to match;
            // see ReCalcGrayAndGammaMax.
            ReCalcGrayAndGammaMax(videoSource, scanBoardProp, out maxgamma, out grayDepthTransfor);
            videoSource = grayDepthTransfor;

            // In the core's parameter order, the local grayDepth (18 in 22-bit mode, else 16)
            // becomes the data path depth, the widened board depth held in videoSource becomes the
            // panel depth, and the input source bit is fixed at 8.
            bool isOK = GenerateGammaTable_Core(gamma, 8, grayDepth, videoSource, 1, low_GreySet, maxgamma, scanBoardProp.Enable22BitModel, effectiveType == ChipEffectiveType.LowEffective, false, lowPayValue, 0, out gammaArray);
            return isOK;
        }

        public static bool GetGammaTableForNCP(int adjgammaValue, out int[] gammaArray, ScanBoardProperty scanBoardProp)
        {
            SystemLogCtrl.Error("获取gamma表(NCP)开始");
            // Same fixed inputs as the board-default overload, except that the gamma comes from
            // adjgammaValue cast to byte.
            bool isGetGammaOK = GetGammaTableBase(out gammaArray, scanBoardProp, (Byte)adjgammaValue, 8, false, 1, -1, false, ChipEffectiveType.HighEffective);
            SystemLogCtrl.Error(string.Format("获取gamma表(NCP)结束【{0}】", isGetGammaOK));
            return isGetGammaOK;
        }

        public static bool ChangeGammaTo1(int gamma, out byte[] gammaTable, ref ScanBoardProperty scanBoardProp)
        {
            SystemLogCtrl.Error("获取gamma表(联机校正gamma修改为1)开始");
            // Overwrites the board's stored gamma first. The change stays on the caller's object,
            // and every later call that reads GammaValue uses it.
            scanBoardProp.GammaValue = (byte)gamma;
            gammaTable = null;
            int[] gammaArray;
            bool isGetGammaOK = GetGammaTableBase(out gammaArray, scanBoardProp, scanBoardProp.GammaValue, 8, false, 1, -1, false, ChipEffectiveType.HighEffective);
            if (isGetGammaOK)
            {
                gammaTable = GammaTableInfo.GetGammaTableValue(gammaArray);
                // Only the red table receives the result, and exactly 512 bytes are copied from
                // the start of the converted table.
                Array.Copy(gammaTable, 0, scanBoardProp.RedGammaTable, 0, 512);
            }
            SystemLogCtrl.Error(string.Format("获取gamma表(联机校正gamma修改为1)结束【{0}】", isGetGammaOK));
            return isGetGammaOK;
        }

        /// <summary>
        /// 20220513 根据显示列数不同指定不同灰度级
        /// </summary>
        /// <param name="maxGammaValue"></param>
        /// <returns></returns>
        public static byte GetGrayScaleByGclkNumPerRef(int maxGammaValue)
        {
            // Each band [2^n, 2^(n+1)) maps to n. For example, 5000 lies in [4096, 8192) and gives
            // 13. Anything below 2048, including zero or negative values, gives 11, and values
            // above 65536 keep this default of 12.
            byte grayScale = 12;
            if (maxGammaValue < 2048)
            {
                grayScale = 11;
            }
            else if (maxGammaValue >= 2048 && maxGammaValue < 4096)
            {
                grayScale = 12;
            }
            else if (maxGammaValue >= 4096 && maxGammaValue < 8192)
            {
                grayScale = 13;
            }
            else if (maxGammaValue >= 8192 && maxGammaValue < 16384)
            {
                grayScale = 14;
            }
            else if (maxGammaValue >= 16384 && maxGammaValue < 32768)
            {
                grayScale = 15;
            }
            else if (maxGammaValue >= 32768 && maxGammaValue <= 65536)
            {
                grayScale = 16;
            }
            SystemLogCtrl.Error(string.Format("gamma最大值【{0}】判断灰度级数【{1}】", maxGammaValue, grayScale));
            return grayScale;
        }

        //尊华芯片，2053的算法进行了修改支持18bit
        public static int TransforGrayDepth18Bit(ScanBoardProperty scanBoardProp, int grayDepth)
        {
            int gammGrayDepth = grayDepth;
            //只有18bit模式下，2053/2023v2支持18bit
            if (scanBoardProp.IsSupport18BitGammaV2
                && !scanBoardProp.Enable22BitModel && scanBoardProp.Enable18BitModel)
            {
                // Two bits are added only when the chip supports the V2 18-bit gamma, 22-bit mode
                // is off and 18-bit mode is on. The result is capped at 16, so 14 becomes 16, 15
                // becomes 16 and 16 stays 16.
                gammGrayDepth += 2;
                gammGrayDepth = gammGrayDepth > 16 ? 16 : gammGrayDepth;
            }
            return gammGrayDepth;
        }

        public static byte GetLowXbitParamValue(bool isXbitOpen, byte lowXbitOpen, byte lowXbitClose)
        {
            // Returns the open variant of a setting when the 22-bit flag is passed as true,
            // otherwise the closed one. GetLowParamValue uses it for both low-gray settings.
            if (!isXbitOpen) return lowXbitClose;
            else return lowXbitOpen;
        }

        /// <summary>
        /// 获取gamma表基础，封装的表的特殊处理在范围内
        /// </summary>
        /// <param name="gammaArray">输出的gamma表</param>
        /// <param name="scanBoardProp"></param>
        /// <param name="gammaValue"></param>
        /// <param name="sendWay">true=新的   false=老的</param>
        /// <param name="lumratio"></param>
        /// <param name="lowset"></param>
        /// <returns></returns>
        static bool GetGammaTableBase(out int[] gammaArray, ScanBoardProperty scanBoardProp, byte gammaValue, int videoSource, bool sendWay, double lumratio = 1, int lowset = -1, bool isEffective = false, ChipEffectiveType effectiveType = ChipEffectiveType.HighEffective)
        {
            bool isOK = false;

            // Chip info is looked up by driver chip type. When it is null, the auto-gamma and
            // discrete-curve tests both fail, and only the two old LS types can reach the LS path.
            var chipInfo = ChipDataMaker.GetChipInfo(scanBoardProp.StandardLedModuleProp.DriverChipType);

            // Auto-gamma chips take their table from the chip config data, so gammaValue,
            // videoSource, sendWay, lumratio, lowset and the effective type are all unused on this
            // path.
            if (chipInfo != null && chipInfo.IsAutoGamma)
            {
                isOK = GetSelfGamma(out gammaArray, scanBoardProp, chipInfo.ChipName);
                return isOK;
            }
            //22bit模式下，就按新版的来生成Gamma；非22bit模式下，属于老的，老的算法做判断
            if (!scanBoardProp.Enable22BitModel)
            {
                // In 22-bit mode this test is skipped, so LS and discrete-curve chips then use the
                // normal algorithm as well.
                if (IsOldLS(scanBoardProp.StandardLedModuleProp.DriverChipType) || (chipInfo != null && chipInfo.GammaAlgorithmModel == GammaModel.DiscreteCurve))
                {
                    isOK = GetLSGamma(out gammaArray, scanBoardProp, gammaValue, videoSource);
                    return isOK;
                }
            }
            isOK = GetNormalGamma(out gammaArray, scanBoardProp, gammaValue, videoSource, sendWay, lumratio, lowset, isEffective, effectiveType);
            return isOK;
        }

        static bool GetLSGamma(out int[] gammaArray, ScanBoardProperty scanBoardProp, byte gammaValue, int videoSource)
        {
            // These board defaults stay in use for discrete-curve chips that are not one of the
            // two old LS types.
            int ashValue = scanBoardProp.AshValue;
            double lowGrayPullValue = scanBoardProp.StepValue;
            int gammaMaxValue = scanBoardProp.MaxGammaValue;
            float gamma = gammaValue / 10.0f;

            if (IsOldLS(scanBoardProp.StandardLedModuleProp.DriverChipType))
            {
                SystemLogCtrl.Error("获取视芯特殊芯片gamma表");
                if (scanBoardProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9918)
                {
                    gammaMaxValue = scanBoardProp.LS9918Data.GammaMaxValue;
                    ashValue = scanBoardProp.LS9918Data.GammaStartValue;
                    lowGrayPullValue = scanBoardProp.LS9918Data.GammaShift;
                }
                else
                {
                    // This branch is reached only for ChipType.Chip_LS9960, since IsOldLS admits
                    // just the two types.
                    gammaMaxValue = scanBoardProp.LS9960Data.MaxGamaValue;
                    ashValue = scanBoardProp.LS9960Data.MinGamaValue;
                    lowGrayPullValue = scanBoardProp.LS9960Data.GammaStepupLength;
                }
            }
            // The core call below passes videoSource as input bits, 18 for both data path and
            // panel depth, ratio 1, 22-bit off, low_effect off, the old send way, the start value
            // as gamma compensation and mode_select 1. With low_effect off, the core's depth
            // override never applies here.
            SystemLogCtrl.Error(string.Format("获取gamma表开始（视芯），22bit+开关【{0}】Gamma值【{1}】视频源位深【{2}】", scanBoardProp.Enable22BitModel, gammaValue, videoSource) +
                                               string.Format("视芯步长值【{0}】视芯起灰值【{1}】gamma最大值【{2}】", lowGrayPullValue, ashValue, gammaMaxValue));
            //20220519 视频源位深 18bit，以及不开启扩采模式，将芯片真实位深固定18bit
            bool isOK = GenerateGammaTable_Core(gamma, videoSource, 18, 18, 1,
                lowGrayPullValue, gammaMaxValue, false, false, false, ashValue, 1, out gammaArray);
            //打印视芯板卡的Gamma
            if (isOK) SystemGammaInt(gammaArray);

            // The table is written to the log file only when generation succeeded.
            return isOK;
        }

        static bool GetNormalGamma(out int[] gammaArray, ScanBoardProperty scanBoardProp, byte gammaValue, int videoSource, bool sendWay, double lumratio, int lowset, bool isEffective, ChipEffectiveType chipEffective)
        {


            byte lowPayValue;
            double low_GreySet;
            // Both low-gray values come from the board first. A caller-supplied lowset of zero or
            // more replaces only the slope, e.g. lowset 3 gives 1/8, while lowPayValue always
            // stays the board value.
            GetLowParamValue(scanBoardProp, out lowPayValue, out low_GreySet);

            if (lowset >=  0)
            {
                low_GreySet = ConvertLowGreyPullGrade(lowset);
            }

            //低/高 有效 首版1.3解耦固件的文件储存改动正式处理
            ChipEffectiveType effectiveType = GetChipEffectiveType(scanBoardProp);

            // Only the byte[] GenerateGammaTable overload passes isEffective=true, so it is the
            // one caller that replaces the board's effective type.
            if (isEffective)
            {
                //如果是强制传 低/高, 使用上层传的值
                effectiveType = chipEffective;
            }

            float gamma = gammaValue / 10.0f;

            //芯片位深（根据芯片导出的数据文件直接定义出来的值）
            int GammaDepth_out;
            // Outside 22-bit mode the output depth is 16 bits; in 22-bit mode it is the board's
            // GammaDepth. The new send way below replaces either value with 24.
            if (scanBoardProp.Enable22BitModel == false)
            {
                /*
                 * 20220518 22bit = false ->  输出位深 16bit
                 */
                GammaDepth_out = 16;

            }
            else
            {
                GammaDepth_out = scanBoardProp.GammaDepth;
            }

            // The panel depth follows the same 22-bit switch. ReCalcGrayAndGammaMax may then widen
            // it and scale the maximum, e.g. GrayDepth 14 under the 18-bit V2 rule becomes 16 with
            // four times MaxGammaValue.
            int grayDepth = scanBoardProp.Enable22BitModel ? scanBoardProp.GammaDepth : scanBoardProp.GrayDepth;

            //新的发送方式输出位深固定24bit
            GammaDepth_out = sendWay ? 24 : GammaDepth_out;
            int gammaMaxValue;
            int grayDepthTransfor;
            ReCalcGrayAndGammaMax(grayDepth, scanBoardProp,
                out gammaMaxValue, out grayDepthTransfor);
            grayDepth = grayDepthTransfor;

            SystemLogCtrl.Error(string.Format("获取gamma表开始（正常），22bit+开关【{0}】Gamma值【{1}】视频源位深【{2}】",
                        scanBoardProp.Enable22BitModel, gammaValue, videoSource) +
                string.Format("亮度衰减系数【{0}】低灰斜率系数【{1}】低灰补偿值【{2}】芯片高低有效【{3}】",
                lumratio, low_GreySet,
                lowPayValue, effectiveType));

            // With the old send way, 22-bit off and low effective, the core replaces the 16-bit
            // output depth with this panel depth, e.g. 14 instead of 16 when no widening applied.
            bool gammaResult = GenerateGammaTable_Core(gamma, videoSource, GammaDepth_out, grayDepth, lumratio, low_GreySet,
                                                        gammaMaxValue, scanBoardProp.Enable22BitModel,
                                                        effectiveType == ChipEffectiveType.LowEffective,
                                                        sendWay, lowPayValue, 0, out gammaArray);
            return gammaResult;
        }

        /// <summary>
        /// 获取芯片自己的gamma表
        /// </summary>
        /// <param name="gammaArray"></param>
        /// <param name="scanBoardProp"></param>
        /// <param name="chipName"></param>
        /// <returns></returns>
        static bool GetSelfGamma(out int[] gammaArray, ScanBoardProperty scanBoardProp, string chipName)
        {
            SystemLogCtrl.Error("GammaDealCore >> GetSelfGamma >> 获取特殊芯片自己的gamma表 : " + chipName);

            // The result is always reported as true; this method does not check the returned
            // array.
            gammaArray = GetGammaTable(scanBoardProp);
            return true;
        }

        /// <summary>
        /// 芯片高低有效类型转化
        /// </summary>
        /// <param name="scanBoardProp"></param>
        /// <returns></returns>
        static ChipEffectiveType GetChipEffectiveType(ScanBoardProperty scanBoardProp)
        {
            //勾上 低有效  优先取 l有效
            if (scanBoardProp.IsSetLowEffectGamma)   //低有效/高有效
            {
                return ChipEffectiveType.LowEffective;
            }

            // Without IC support, the board's IsHighIC flag decides. With IC support, the
            // effective type is looked up from the driver chip type.
            if (scanBoardProp.IsSupportIC == false)
            {
                if (!scanBoardProp.IsHighIC) return ChipEffectiveType.LowEffective;
                else return ChipEffectiveType.HighEffective;
            }
            return Nova.LCT.GigabitSystem.Common.CustomTransform.GetChipEffectiveType(scanBoardProp.StandardLedModuleProp.DriverChipType);
        }

        static bool IsOldLS(ChipType chipType)
        {
            if (chipType == ChipType.Chip_LS9918 || chipType == ChipType.Chip_LS9960)
                return true;

            return false;
        }

       

        /// <summary>
        /// 老的老芯片通过此函数调用，新的芯片也通过此函数直接生成Gamma
        /// </summary>
        /// <param name="gammaValue"></param>
        /// <param name="videoSoureBit">视频源位深</param>
        /// <param name="gammaDepth">输出位深</param>
        /// <param name="grayDepth">芯片真实位深</param>
        /// <param name="lumratio">亮度对应关系</param>
        /// <param name="lowgray_set">低灰拉伸步长</param>
        /// <param name="xbit">真实位深开关控制</param>
        /// <param name="low_effect"></param>
        /// <param name="sendWay">新老发送模式</param>
        /// <param name="gammaComp"></param>
        /// <param name="mode_select"></param>
        /// <param name="gammaArray"></param>
        /// <returns></returns>
        static bool GenerateGammaTable_Core(double gammaValue, int videoSoureBit, int gammaDepth, int grayDepth,
                                            double lumratio, double lowgray_set, int gammaMaxValue,
                                            bool xbit, bool low_effect,
                                                bool sendWay, int gammaComp, int mode_select, out int[] gammaArray)
        {
            //老的发送方式、非扩采且低有效时，输出位深取芯片真实位深
            if (!sendWay && !xbit && low_effect)
            {
                // Here the data path depth collapses to the panel depth. With the new send way or
                // in 22-bit mode, the given output depth is kept.
                gammaDepth = grayDepth;
            }
            GainGammaTable OUT_Table = new GainGammaTable();

            // Fields not set below keep their default zero values.
            GammaParameter gammaParameter = default(GammaParameter);
            gammaParameter.gamma = gammaValue;


            gammaParameter.input_source_bit = videoSoureBit;
            gammaParameter.data_path_bit_depth = gammaDepth;
            gammaParameter.panel_bit_depth = grayDepth;
            gammaParameter.lumratio = lumratio;
            gammaParameter.lowgray_set = lowgray_set;
            gammaParameter.gamma_max = gammaMaxValue;

            gammaParameter.low_effect = low_effect ? 1 : 0;
            gammaParameter.precision_gray = xbit ? 1 : 0;
            gammaParameter.new_data_path_process = sendWay ? 1 : 0;
            gammaParameter.gamma_comp = gammaComp;
            gammaParameter.mode_select = mode_select;

            SystemLogCtrl.Error("Gamma生成时的入参:" + gammaParameter.ToString());

            gammaArray = null;
            // gammaArray starts as null and is filled by GainGammaTable through the ref parameter;
            // the method returns that call's flag unchanged.
            bool isOK = OUT_Table.GetGammaTable(ref gammaArray, ref gammaParameter);

            // PrintGammaTable formats the array for the log line and is called whether or not
            // generation succeeded.
            SystemLogCtrl.Error(string.Format("Gamma表生成结果【{0}】数据【{1}】：", isOK, gammaParameter.PrintGammaTable(gammaArray)));

            return isOK;
        }

        #region 低灰相关处理临时放这
        /// <summary>
        /// 上下广播获取低灰拉伸系数，勾选18bit或22bit传入对应拉伸系数开关
        /// </summary>
        /// <param name="scan"></param>
        /// <param name="lowPayValue"></param>
        /// <param name="lowgray_set"></param>
        static void GetLowParamValue(ScanBoardProperty scan, out byte lowPayValue, out double lowgray_set)
        {
            // Both values use the open variant in 22-bit mode and the closed one otherwise. The
            // gray setting is a grade, which is then turned into a slope coefficient.
            lowPayValue = GetLowXbitParamValue(scan.Enable22BitModel, scan.LowPayXbitOpen,
                                               scan.LowPayXbitClose);

            byte lowset = GetLowXbitParamValue(scan.Enable22BitModel, scan.LowGrayXbitOpen,
                                               scan.LowGrayXbitClose);
            //低灰的档位0-6，显示的时候需要转换
            lowgray_set = ConvertLowGreyPullGrade(lowset);
        }

        //尊华芯片，2053的算法进行了修改支持18bit
        static void ReCalcGrayAndGammaMax(int grayDepth_input, ScanBoardProperty scanBoardProp, out int maxgamma, out int grayDepthTransfor)
        {
            // The maximum is scaled by 2 to the power of the added bits. For example,
            // MaxGammaValue 4096 with depth 14 widened to 16 gives 4096*4 = 16384; with no
            // widening the factor is 1.
            grayDepthTransfor = TransforGrayDepth18Bit(scanBoardProp, grayDepth_input);
            //用转化后的最新位深与输入位深计算最新的gamma最大值
            maxgamma = scanBoardProp.MaxGammaValue * (int)Math.Pow(2, grayDepthTransfor - grayDepth_input);
        }

        /// <summary>
        /// 低灰拉伸档位转换为系数
        /// </summary>
        /// <param name="grade">档位：0、1、2、3、4、5、6</param> 
        /// <returns></returns>
        static double ConvertLowGreyPullGrade(int grade)
        {
            double value;

            // Grades 1 to 5 double the slope at each step from 1/32 up to 1/2; grade 0 disables it
            // and grade 6 gives 1.
            switch (grade)
            {
                case 0:
                    value = 0;
                    break;
                case 1:
                    value = 1.0 / 32;
                    break;
                case 2:
                    value = 1.0 / 16;
                    break;
                case 3:
                    value = 1.0 / 8;
                    break;
                case 4:
                    value = 1.0 / 4;
                    break;
                case 5:
                    value = 1.0 / 2;
                    break;
                case 6:
                    value = 1;
                    break;
                // Any grade outside 0 to 6 falls back to 1/16, the same value as grade 2.
                default:
                    value = 1.0 / 16;
                    break;
            }
            SystemLogCtrl.Error(string.Format("低灰斜率系数转换,档位【{0}】系数【{1}】", grade, value));

            return value;
        }
        #endregion

        #region Gamma表从文件读到直接下发的int数组
        static int[] GetGammaTable(ScanBoardProperty scanBoardProp)
        {
            IChipScannerConfigData configData = (IChipScannerConfigData)ChipDataMaker.GetChipScannerConfigDataBase(scanBoardProp.StandardLedModuleProp.DriverChipType, scanBoardProp.ConfigFileVersion.ChipLibVersion);
            // Config data is chosen by driver chip type and the board's chip library version. Its
            // GetGammaTableCreateFile result, given ConstValue.TEMP_GAMMA_FILE and the board, is
            // converted by GammaTableInfo into the int array.
            return GammaTableInfo.GetGammaIntArray(configData.GetGammaTableCreateFile(false, false, ConstValue.TEMP_GAMMA_FILE, scanBoardProp));
        }

        static void SystemGammaInt(int[] gammaArray)
        {
            // Overwrites LSGammaTable.txt in the Log folder under the application start path, one
            // value per line, separated by "\n" only. StreamWriter does not create the folder, so
            // the folder must exist.
            StreamWriter sw = new StreamWriter(Application.StartupPath + @"\Log\LSGammaTable.txt", false);
            foreach (int item in gammaArray)
            {
                sw.Write(item.ToString() + "\n");
            }
            sw.Close();
            sw.Dispose();
        }
        #endregion

        #region HDR算法
        /// <summary>
        /// Hdr算法生成gamma表接口
        /// </summary>
        /// <param name="mode">HDR模式选择 0：HDR无压缩处理 1：HDR完全压缩处理 2：HDR按比例压缩处理</param>
        /// <param name="peak_luminance">峰值亮度 HDR监视器亮度调节</param>
        /// <param name="high_light_ratio">高亮比值 默认为8</param>
        /// <param name="sce_ratio">场景系数 默认为12</param>
        /// <param name="dark_ratio">暗场比值 默认为16</param>
        /// <param name="max_cll">视频源最大亮度 出厂值为1500</param>
        /// <param name="gammaArray">当前生成的gamma表</param>
        /// <param name="bit_lens">输入位深 支持10bit与16bit位深</param>
        /// <param name="out_bit_lens">输出灰阶 支持10bit与12bit灰阶</param>
        /// <param name="gamma_rate">gamma系数 出厂值为2.8 扩大100倍后为280 110最小值0 310 最大值</param>
        /// <param name="optical_quan_max">光机量化参数</param>
        /// <returns></returns>
        public static bool GenerateHDRGammaTable_Core(byte mode, ushort peak_luminance, byte high_light_ratio, byte sce_ratio, byte dark_ratio, int max_cll,
                                                 out int[] gammaArray, byte bit_lens = 10, byte out_bit_lens = 10, ushort gamma_rate = 280, int optical_quan_max = 262143)
        {
            // Unlike the SDR core, this entry point has no depth adjustment or effective-type
            // handling; each argument is copied into HdrCommonStruct as is.
            HDRGammaTable OUT_Table = new HDRGammaTable();
            HdrCommonStruct gammaParameter = default(HdrCommonStruct);

            gammaParameter.bit_lens = bit_lens;
            gammaParameter.out_bit_lens = out_bit_lens;
            gammaParameter.mode = mode;
            gammaParameter.peak_luminance = peak_luminance;
            gammaParameter.gamma_rate = gamma_rate;
            gammaParameter.high_light_ratio = high_light_ratio;
            gammaParameter.sce_ratio = sce_ratio;
            gammaParameter.dark_ratio = dark_ratio;
            gammaParameter.optical_quan_max = optical_quan_max;
            gammaParameter.max_cll = max_cll;

            SystemLogCtrl.Error("Gamma生成时的入参:" + gammaParameter.ToString());

            gammaArray = null;
            // Same pattern as GenerateGammaTable_Core: the array is filled through ref, logged,
            // and the flag is returned unchanged.
            bool isOK = OUT_Table.GetGammaTable(ref gammaArray, ref gammaParameter);

            SystemLogCtrl.Error(string.Format("Gamma表生成结果【{0}】数据【{1}】：", isOK, gammaParameter.PrintGammaTable(gammaArray)));

            return isOK;
        }
        #endregion
    }
}
