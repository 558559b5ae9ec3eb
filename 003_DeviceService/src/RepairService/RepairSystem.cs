namespace RepairService
{
    /// <summary>
    /// Implements IRepairSystem with no members of its own beyond a parameterless constructor.
    /// </summary>
    public class RepairSystem : IRepairSystem
    {
        public RepairSystem()
        {
        }
    }
}
