using System.ServiceProcess;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
    }
}
