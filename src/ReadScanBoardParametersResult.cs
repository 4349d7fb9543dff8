namespace GammaCoreProcess
{
    /// <summary>
    /// Handler raised when the read ends; the outcome arrives as IsReadSuccess in the args.
    /// </summary>
    public delegate void CompleteReadSBParametersEventHandler(object sender, ReadScanBoardParametersCompleteArgs e);
    /// <summary>
    /// OK is pinned to zero, so any non-zero value signals a failed or aborted read.
    /// </summary>
    public enum ReadScanBoardParametersResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        OK = 0,
        /// <summary>
        /// 读取扫描板信息失败
        /// </summary>
        ReadParametersFailed,
        /// <summary>
        /// 服务端对象失效
        /// </summary>
        ServerIsInvalid,
        /// <summary>
        /// 屏幕信息不正确
        /// </summary>
        ScreenInfoInvalid,
        /// <summary>
        /// 此类对象已Dispose
        /// </summary>
        ObjIsDispose
    }
}
