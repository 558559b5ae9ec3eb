using RepairService;
using System;

namespace ReibootForAndroid.Manager
{
    public delegate void RepairChangeEventHandler(object sender, RepairModeEventArg e);

    /// <summary>
    /// One report of the repair service: a count of phones in download mode (0 or more) or a repair
    /// state (negative).
    /// </summary>
    public class RepairState
    {
        public RepairDeviceState State { get; set; }
    }

    public class RepairModeEventArg : EventArgs
    {
        public RepairModeEventArg(RepairState state)
        {
            StateInfo = state;
        }

        public RepairState StateInfo { get; private set; }
    }

    /// <summary>
    /// The repair states by the names the repair pages use.
    /// </summary>
    public static class RepairModeState
    {
        public const RepairDeviceState REPAIR_SUCCESS = RepairDeviceState.REPAIRSTATE_SUCCESS;
        public const RepairDeviceState REPAIR_FAIL = RepairDeviceState.REPAIRSTATE_FAIL;
        public const RepairDeviceState REPAIRING = RepairDeviceState.REPAIRSTATE_REPAIRING;
        public const RepairDeviceState WAITING_FOR_REPAIRING = RepairDeviceState.IN_DOWNLOAD_MODE;
    }

    /// <summary>
    /// The program's access to the repair service: passes its calls on and forwards each
    /// RepairSystemEvent as RepairModePropertyChanged, on the reporting thread.
    /// </summary>
    public class RepairManager
    {
        private static readonly object m_lock = new object();
        private static RepairManager m_instance;

        private RepairMode m_repairMode;

        public event RepairChangeEventHandler RepairModePropertyChanged;

        public static RepairManager GetInstance()
        {
            lock (m_lock)
            {
                if (null == m_instance)
                {
                    m_instance = new RepairManager();
                }
                m_instance.Follow();
                return m_instance;
            }
        }

        /// <summary>
        /// The service raises its events on its singleton, so the manager listens to whichever
        /// instance that is.
        /// </summary>
        private void Follow()
        {
            RepairMode repairMode = RepairMode.GetInstance();
            if (repairMode != m_repairMode)
            {
                if (m_repairMode != null)
                {
                    m_repairMode.RepairSystemEvent -= OnRepairSystemEvent;
                }
                m_repairMode = repairMode;
                m_repairMode.RepairSystemEvent += OnRepairSystemEvent;
            }
        }

        private void OnRepairSystemEvent(object sender, RepairModeChangedEventArg arg)
        {
            RepairState state = new RepairState() { State = (RepairDeviceState)arg.repairState };
            RepairModePropertyChanged?.Invoke(this, new RepairModeEventArg(state));
        }

        public bool InitRepairDevice(bool bShowWindow)
        {
            return m_repairMode.InitRepairDevice(bShowWindow);
        }

        public void StartCheckDownloading()
        {
            m_repairMode.StartCheckDownloading();
        }

        public int GetDownloadingModeCount()
        {
            return m_repairMode.GetDownloadingModeCount();
        }

        public bool ExitDownloadingModeNow()
        {
            return m_repairMode.ExitDownloadingModeNow();
        }

        public int GetRepairingProgress()
        {
            return m_repairMode.GetRepairingProgress();
        }

        public bool StartRepairDevice(string firmwareDir, bool bShowWindow)
        {
            return m_repairMode.StartRepairDevice(firmwareDir, bShowWindow);
        }

        public void StartCheckRepairFinish()
        {
            m_repairMode.StartCheckRepairFinish();
        }
    }
}
