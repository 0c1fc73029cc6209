/// <summary>
/// Pairs a screen type with whether opening it should close the other screens.
/// </summary>
public class ScreenQueue
{
    public ScreenManager.ScreenType Type;
    public bool CloseOthers;

    public ScreenQueue(ScreenManager.ScreenType InType, bool InCloseOthers)
    {
        Type = InType;
        CloseOthers = InCloseOthers;
    }
}
