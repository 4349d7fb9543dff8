// Stand-in for the outside SDK's control-server proxy (Nova.LCT.Message.Client).
using System.Collections;
using Nova.Message.Common;

namespace Nova.LCT.Message.Client
{
    /// <summary>The control server that carries requests to the sending and receiving cards.</summary>
    public interface ILCTServerBaseProxy
    {
        /// <summary>The sending cards the server has found.</summary>
        ICollection EquipmentTable { get; }

        void SendRequestReadData(PackageRequestReadData request);
        void SendRequestWriteData(PackageRequestWriteData request);
        void SendRequestReadFile(PackageRequestReadFile request);
        void SendRequestWriteFile(PackageRequestWriteFile request);
    }
}
