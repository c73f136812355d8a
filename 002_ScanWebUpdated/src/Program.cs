/*
 * Hands the service control manager one WebUpdatedScanService, and ServiceBase.Run blocks while it
 * dispatches start and stop requests.
 */
using System.ServiceProcess;

namespace ScanWebUpdated
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new WebUpdatedScanService() 
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
