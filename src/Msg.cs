/// <summary>
/// String names of the messages sent and listened for through MessageManager.
/// </summary>
public class Msg
{
    public const string Replay = "Replay";
    public const string TimeStart = "TimeStart";
    public const string Eliminate = "Eliminate";
    public const string Shuffle = "Shuffle";
    public const string OpenNewLevel = "OpenNewLevel";
    public const string NextLevel = "NextLevel";
    public const string Sound = "Sound";
    public const string Refresh = "Refresh";
}
