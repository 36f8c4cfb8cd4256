namespace DroneDepot
{
    /// <summary>
    /// How a drop prompt ended: dropped on a cell, or cancelled.
    /// </summary>
    public struct DropEntityData
    {
        public bool didDrop;
        public Cell onCell;
    }
}
