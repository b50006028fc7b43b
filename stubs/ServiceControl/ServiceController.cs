// Stand-in for System.ServiceProcess.ServiceController on Linux (to be written by the ServiceControl work).
namespace System.ServiceProcess
{
}
