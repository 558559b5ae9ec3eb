namespace RepairService
{
    public delegate void RepairSystemEventHander(object sender, RepairModeChangedEventArg arg);
    public interface IRepairSystem
    {
        /// <summary>
        /// Subscribers receive download-mode count changes from the background poll, and repair
        /// states (negative) from the finish check.
        /// </summary>
        event RepairSystemEventHander RepairSystemEvent;

        /// <summary>
        /// 获取修复设备当前接收处理初始化的结果状态
        /// </summary>
        int GetInitResult();
    }
}
