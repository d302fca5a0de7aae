/// <summary>
/// Static connection flag and current player data, readable from anywhere.
/// </summary>
public class NetData
{
    public static bool Connected;
    public static PlayerBase playerData;
}
