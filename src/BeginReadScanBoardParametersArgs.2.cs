namespace GammaCoreProcess
{
    /// <summary>
    /// Handler raised when a read of receiving-card parameters begins, before any result is known.
    /// </summary>
    public delegate void BeginReadSBParametersEventHandler(object sender, BeginReadScanBoardParametersArgs e);
}
