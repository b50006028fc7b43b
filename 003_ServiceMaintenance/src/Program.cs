/*
 * Restarts the Windows service ExMixedFolders by stopping it unless it is already stopped, then
 * starting it, waiting up to 20 seconds for each change and ignoring every error.
 */
using System;
using System.ServiceProcess;

namespace ServiceMaintenance
{
    class Program
    {
        static void Main(string[] args)
        {   
            ServiceController svcControl = new ServiceController("ExMixedFolders");
            // On timeout, WaitForStatus throws, and the surrounding catch swallows it.
            TimeSpan svcTimeout = System.TimeSpan.FromMilliseconds(20000);

            try
            {
                // If reading Status fails, the outer catch skips the stop step.
                if (svcControl.Status != ServiceControllerStatus.Stopped)
                {
                    try
                    {
                        svcControl.Stop();
                        svcControl.WaitForStatus(ServiceControllerStatus.Stopped, svcTimeout);
                    }
                    catch
                    {
                        //Do nothing, just continue
                    }                  
                }
            }
            catch
            {
                //Do nothing, just continue
            }


            try
            {
                // Start is tried even when stopping failed or timed out.
                svcControl.Start();
                svcControl.WaitForStatus(ServiceControllerStatus.Running, svcTimeout);
            }
            catch
            {
                //Do nothing, just continue
            } 
        }
    }
}
