/// <summary>
/// Lists the season themes. The integer value forms texture paths, so Summer gives layout1_
/// followed by the level.
/// </summary>
public enum StyleType
{
    Spring,
    Summer,
    Autumn,
    Winter
}
