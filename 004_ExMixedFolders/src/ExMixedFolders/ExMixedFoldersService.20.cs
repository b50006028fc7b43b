using System.Collections.Concurrent;
using System.ServiceProcess;
using System.Timers;
using Microsoft.Win32;
using System.Security.Principal;
using System.Management;


namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
    }
}
