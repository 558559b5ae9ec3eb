namespace RepairService
{
    /// <summary>
    /// Implements IRepairSystem without a repair engine: it raises no repair event and its init
    /// result is 0.
    /// </summary>
    public class RepairSystem : IRepairSystem
    {
        public RepairSystem()
        {
        }

        public event RepairSystemEventHander RepairSystemEvent;

        public int GetInitResult()
        {
            return 0;
        }
    }
}
