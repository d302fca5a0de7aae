/// <summary>
/// Global game state, starting at Login; LoadScene and the tests change it.
/// </summary>
public class GameData
{
    public static GameY.GameState gameState = GameY.GameState.Login;
}
