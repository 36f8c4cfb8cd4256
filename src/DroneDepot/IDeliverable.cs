namespace DroneDepot
{
    /// <summary>
    /// Marks objects a delivery drone carries away.
    /// </summary>
    public interface IDeliverable
    {
    }
}
