/*
 * Wraps a native repair engine: callers initialise it, start a repair on a firmware folder, and
 * read progress as codes. Two background tasks poll the engine every 500 ms. One reads the
 * download-mode count and the other reads the repair state, and both pass each reading to the
 * shared instance's OnRepairSystemEvent. That method keeps the last value and a repeat counter,
 * both shared by the two pollers, and raises RepairSystemEvent unless a value has already repeated
 * too often. Dispose cancels both polls and detaches the shared instance.
 */
using System.Runtime.CompilerServices;
using System;

namespace RepairService
{
/// <summary>
/// Carries one polled value to subscribers, either a download-mode count or a repair state cast to
/// int.
/// </summary>
public class RepairModeChangedEventArg
{
public int repairState;

public RepairModeChangedEventArg()
{
}
}
}

namespace RepairService
{
public class RepairSystemFactory
{
public RepairSystemFactory()
{
}

/// <summary>
/// Builds an instance through the parameterless constructor of a type that Type.GetType can resolve
/// from the name. An unknown name is logged and yields null, while a type that loads but does not
/// implement IRepairSystem throws InvalidCastException, which is not caught here.
/// </summary>
public IRepairSystem GetInstance(string serviceName)
{
try {
return (IRepairSystem)System.Activator.CreateInstance(System.Type.GetType(serviceName, true));
} catch (System.TypeLoadException t) {
System.Console.WriteLine("I dont know this kind of device,exception caught - {0}", t.Message);
}
return null;
}
}
}

namespace RepairService
{
  public class RepairMode : IRepairSystem, System.IDisposable
  {
    /// <summary>
    /// Guards only the creation inside GetInstance; the constructor assigns m_instance without
    /// taking it.
    /// </summary>
    private static System.Threading.Mutex _mut = new System.Threading.Mutex();
    private System.Threading.CancellationTokenSource m_DownloadingTaskCTS;
    private System.Threading.CancellationTokenSource m_RepairingTaskCTS;
    private static RepairMode m_instance;
    /// <summary>
    /// Set by the first StartCheckDownloading call and never cleared, so later calls start no
    /// second poll.
    /// </summary>
    private bool m_bThreadExist;
    /// <summary>
    /// The last value passed through OnRepairSystemEvent, paired with how many times in a row it
    /// has been raised again.
    /// </summary>
    private int m_RepairMode_Old;
    private int m_iRepeatCount;

    /// <summary>
    /// Returns the shared instance, building one on first use or after Dispose cleared it. The null
    /// check is repeated under the mutex so that two racing callers build only one instance.
    /// </summary>
    public static RepairMode GetInstance()
    {
      if (null == m_instance) {
        _mut.WaitOne();
        if (null == m_instance) {
          m_instance = new RepairMode();
        }
        _mut.ReleaseMutex();
      }
      return m_instance;
    }

    public RepairMode()
    {
      m_bThreadExist = false;
      // Starts as REPAIRSTATE_UNKNOWN, so the first polled count always differs and is raised.
      m_RepairMode_Old = (int)RepairDeviceState.REPAIRSTATE_UNKNOWN;
      m_iRepeatCount = 0;
      m_DownloadingTaskCTS = new System.Threading.CancellationTokenSource();
      m_RepairingTaskCTS = new System.Threading.CancellationTokenSource();
      // Every constructed instance overwrites the shared instance once built, so the last one
      // built is what GetInstance returns.
      m_instance = this;
    }

    private RepairSystemEventHander m_RepairSystemEvent;
    // Events
    public virtual event RepairSystemEventHander RepairSystemEvent {
      // The add and remove accessors lock the instance, so concurrent subscribers do not lose each
      // other's handlers.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { m_RepairSystemEvent = (RepairSystemEventHander)System.Delegate.Combine(m_RepairSystemEvent, value); }
      [MethodImpl(MethodImplOptions.Synchronized)] 
      remove { m_RepairSystemEvent = (RepairSystemEventHander)System.Delegate.Remove(m_RepairSystemEvent, value); }
    }
    protected virtual void RaiseRepairSystemEvent(object sender, RepairModeChangedEventArg arg)
    {
      // Copied to a local so that a handler removed between the check and the call cannot leave a
      // null delegate to invoke.
      RepairSystemEventHander handler = m_RepairSystemEvent;
      if (handler != null) handler(sender, arg);
    }

    public virtual int GetInitResult()
    {
      return 0;
    }

    /// <summary>
    /// Tries the native init up to three times, 50 ms apart. It returns true on the first success
    /// and false after the third failure.
    /// </summary>
    public bool InitRepairDevice(bool bShowWindow)
    {
      int i = 0;
      do {
        if (Module1.initRepair(bShowWindow))
          return true;
        Module1.Sleep(50);
        i++;
      } while (i < 3);
      return false;
    }

    /// <summary>
    /// Folds the native state into one int: the engine's progress while the state is SUCCESS, -10
    /// while repairing, -20 on failure and -2 for any other state.
    /// </summary>
    public int GetRepairingProgress()
    {
      _RepairSamSungState repairStatic = Module1.GetRepairStatic();
      if (_RepairSamSungState.REPAIRSTATE_SUCCESS == repairStatic) {
        return Module1.GetRepairProgress();
      } else if (_RepairSamSungState.REPAIRSTATE_REPAIRING == repairStatic) {
        return -10;
      } else {
        return (_RepairSamSungState.REPAIRSTATE_FAIL != repairStatic) ? -2 : -20;
      }
    }

    public int GetDownloadingModeCount()
    {
      return Module1.CheckDownloadingStaticCount();
    }

    public bool ExitDownloadingModeNow()
    {
      return Module1.ExitDownloadingMode();
    }

    /// <summary>
    /// Runs the download-mode poll as a long-running task bound to m_DownloadingTaskCTS. Because of
    /// the flag, the poll can start only once per instance.
    /// </summary>
    public void StartCheckDownloading()
    {
      if (!m_bThreadExist) {
        m_bThreadExist = true;
        System.Threading.CancellationToken token = m_DownloadingTaskCTS.Token;
        new System.Threading.Tasks.Task(CheckDownloadingThread, token, System.Threading.Tasks.TaskCreationOptions.LongRunning).Start(System.Threading.Tasks.TaskScheduler.Default);
      }
    }

    public void StopCheckDownloading()
    {
      m_DownloadingTaskCTS.Cancel();
    }

    public unsafe bool StartRepairDevice(string firmwareDir, bool bShowWindow)
    {
      // The native engine takes the unpacked firmware folder as a wide C string.
      fixed (char* dir = firmwareDir) {
        return Module1.StartRepair(dir, bShowWindow);
      }
    }

    public void StartCheckRepairFinish()
    {
      // A cancelled source cannot start a task, so every start stops a running check and polls on
      // a new one; the check can thus start again after a failure or StopCheckRepairFinish.
      m_RepairingTaskCTS.Cancel();
      m_RepairingTaskCTS = new System.Threading.CancellationTokenSource();
      System.Threading.CancellationToken token = m_RepairingTaskCTS.Token;
      new System.Threading.Tasks.Task(() => CheckRepairFinishThread(token), token, System.Threading.Tasks.TaskCreationOptions.LongRunning).Start(System.Threading.Tasks.TaskScheduler.Default);
    }

    public void StopCheckRepairFinish()
    {
      m_RepairingTaskCTS.Cancel();
    }

    /// <summary>
    /// Filters repeats before raising. A new value resets the counter and is raised, and the same
    /// value is raised twice more and then dropped. For counts 1,1,1,1 the first three are raised
    /// (counter 0, 1, 2) and the fourth is not. Both pollers write m_RepairMode_Old, so values
    /// alternating between them each count as new.
    /// </summary>
    public void OnRepairSystemEvent(object sender, RepairModeChangedEventArg arg)
    {
      int repairState = arg.repairState;
      if (repairState == m_RepairMode_Old) {
        if (m_iRepeatCount < 2) {
          m_iRepeatCount++;
        } else {
          return;
        }
      } else {
        m_RepairMode_Old = repairState;
        m_iRepeatCount = 0;
      }
      RaiseRepairSystemEvent(sender, arg);
    }

    private void CheckDownloadingThread()
    {
      // Reads the field's source on each pass, so StopCheckDownloading ends the loop within one
      // 500 ms sleep.
      while (!m_DownloadingTaskCTS.IsCancellationRequested) {
        RepairModeChangedEventArg repairModeChangedEventArg = new RepairModeChangedEventArg();
        repairModeChangedEventArg.repairState = Module1.CheckDownloadingStaticCount();
        // Routed through the shared instance so that its filter and subscribers see the value,
        // with this instance as sender.
        GetInstance().OnRepairSystemEvent(this, repairModeChangedEventArg);
        System.Threading.Thread.Sleep(500);
      }
    }

    /// <summary>
    /// Uses the token captured at start. A later StartCheckRepairFinish, which cancels and then
    /// swaps the source, therefore still stops this loop.
    /// </summary>
    private void CheckRepairFinishThread(System.Threading.CancellationToken token)
    {
      while (!token.IsCancellationRequested) {
        _RepairSamSungState repairStatic = Module1.GetRepairStatic();
        // SUCCESS stands while the flash runs; the flash has ended only when the progress is 100.
        if (_RepairSamSungState.REPAIRSTATE_SUCCESS == repairStatic && Module1.GetRepairProgress() < 100) {
          repairStatic = _RepairSamSungState.REPAIRSTATE_REPAIRING;
        }
        RepairModeChangedEventArg repairModeChangedEventArg = new RepairModeChangedEventArg();
        repairModeChangedEventArg.repairState = (int)repairStatic;
        GetInstance().OnRepairSystemEvent(this, repairModeChangedEventArg);
        // Only a running repair is polled on; success, failure or no repair at all ends the check.
        if (_RepairSamSungState.REPAIRSTATE_REPAIRING != repairStatic) {
          return;
        }
        System.Threading.Thread.Sleep(500);
      }
    }

    // Stops both checks and releases their token sources; GetInstance then builds a new instance.
    protected virtual void Dispose(bool disposing)
    {
      if (disposing) {
        m_DownloadingTaskCTS.Cancel();
        m_RepairingTaskCTS.Cancel();
        m_DownloadingTaskCTS.Dispose();
        m_RepairingTaskCTS.Dispose();
        // Clears the shared instance only if it is still this one, so disposing an older instance
        // leaves a newer one in place.
        System.Threading.Interlocked.CompareExchange(ref m_instance, null, this);
      }
    }

    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

  }
}

namespace RepairService
{
/// <summary>
/// Only REPAIRSTATE_UNKNOWN is read here, as the filter's starting value.
/// </summary>
public enum RepairDeviceState : int
{
    REPAIRSTATE_UNKNOWN = -4,
    REPAIRSTATE_SUCCESS = -3,
    REPAIRSTATE_FAIL = -2,
    REPAIRSTATE_REPAIRING = -1,
    // A download-mode count of exactly one phone.
    IN_DOWNLOAD_MODE = 1,
}
}
