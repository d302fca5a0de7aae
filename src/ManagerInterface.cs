/// <summary>
/// Manager contract: Init at start, and ClearEvent when LoadScene changes state.
/// </summary>
public interface ManagerInterface
{
    void Init();
    void ClearEvent();
}
