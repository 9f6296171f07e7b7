/// <summary>
/// Holds a block's SysName, LocalKey and whether it is a movement or settle block.
/// </summary>
public class StationBlockData
{
    public enum BlockType
    {
        MovementBlock,
        SettleBlock
    }

    public string SysName { get; set; }

    public string LocalKey { get; set; }

    public BlockType Type { get; set; }
}
