using Nova.LCT.GigabitSystem.Common;
using Xunit;

namespace GammaCoreProcess.Tests
{
    public class GammaDealCoreTests
    {
        [Theory]
        [InlineData(0, 11)]
        [InlineData(2047, 11)]
        [InlineData(2048, 12)]
        [InlineData(4095, 12)]
        [InlineData(4096, 13)]
        [InlineData(8191, 13)]
        [InlineData(8192, 14)]
        [InlineData(16383, 14)]
        [InlineData(16384, 15)]
        [InlineData(32767, 15)]
        [InlineData(32768, 16)]
        [InlineData(65536, 16)]
        [InlineData(65537, 12)]
        public void GrayScaleByGclkNumPerRef_PicksTheBandHoldingTheMaxValue(int maxGammaValue, byte grayDepth)
        {
            Assert.Equal(grayDepth, GammaDealCore.GetGrayScaleByGclkNumPerRef(maxGammaValue));
        }

        [Theory]
        [InlineData(true, false, true, 13, 15)]
        [InlineData(true, false, true, 14, 16)]
        [InlineData(true, false, true, 15, 16)]
        [InlineData(false, false, true, 13, 13)]
        [InlineData(true, true, true, 13, 13)]
        [InlineData(true, false, false, 13, 13)]
        public void TransforGrayDepth18Bit_RaisesByTwoCappedAt16OnlyIn18BitModeWithV2(bool supportV2, bool enable22Bit,
            bool enable18Bit, int grayDepth, int expected)
        {
            ScanBoardProperty board = new ScanBoardProperty
            {
                IsSupport18BitGammaV2 = supportV2,
                Enable22BitModel = enable22Bit,
                Enable18BitModel = enable18Bit
            };

            Assert.Equal(expected, GammaDealCore.TransforGrayDepth18Bit(board, grayDepth));
        }

        [Fact]
        public void LowXbitParamValue_TakesTheOpenValueOnlyWithXbitOpen()
        {
            Assert.Equal(7, GammaDealCore.GetLowXbitParamValue(true, 7, 3));
            Assert.Equal(3, GammaDealCore.GetLowXbitParamValue(false, 7, 3));
        }
    }
}
