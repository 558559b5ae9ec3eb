/*
 * Event argument type that adds no members of its own to EventArgs.
 */
using System;

namespace DeviceService.ScanFiles
{
    public class ProgressEventArgs : EventArgs
    {
        
    }
}
