/// <summary>
/// Menu destinations: negative values are non-map screens, maps run 0 to 4, and Shop is 100.
/// </summary>
public enum MenuMap
{
    Arena = -3,
    Town = -2,
    Login = -1,
    MapS0 = 0,
    MapS1,
    MapS2,
    MapS3,
    MapS4,
    Shop = 100
}
