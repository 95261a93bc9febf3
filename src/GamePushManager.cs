/// <summary>
/// An empty singleton; Instance creates one GamePushManager on first access and returns it
/// afterwards.
/// </summary>
public class GamePushManager  
{
    private static GamePushManager instance;
    public static GamePushManager Instance
    {
        get
        {
            if (instance == null)
                instance = new GamePushManager();
            return instance;
        }
    }
}
