using System.Collections.Concurrent;
using System.ServiceProcess;
using Microsoft.Exchange.WebServices.Data;
using System.Diagnostics.SymbolStore;
using System.Security.Authentication;
using System.Runtime.CompilerServices;
using System.Net.Http.Headers;
using System.Net.Sockets;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using ExMixedFolders.PropertyInformation;
using ExMixedFolders.Logging;
using ExProperties = ExMixedFolders.PropertyInformation.KnownExtendedProperties;
using Microsoft.Practices.TransientFaultHandling;
using ExMixedFolders.Helper;
using Newtonsoft.Json;


namespace ExMixedFolders {
    public partial class MixJob {
    }
}
