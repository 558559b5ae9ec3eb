/*
 * Declares a device scan whose start and finish are signalled through plain events.
 */
using System;

namespace DeviceService.ScanFiles
{
    public interface IScanFilesService
    {

        event EventHandler StartEvent;
        event EventHandler CompleteEvent;
        int Scan(int deviceHandle);
    }
}
