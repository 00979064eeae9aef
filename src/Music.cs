/// <summary>
/// Names of sound clips passed to MusicManager.Play, such as Shuffle when a board loads.
/// </summary>
public class Music
{
    public const string BtnClick = "button_click";
    public const string Click = "click";
    public const string Shuffle = "shuffle";
    public const string Tap = "tap";
    public const string TileClick = "tile_click";
    public const string TileMatch = "tile_match";
    public const string Win = "win";
}
