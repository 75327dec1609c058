/// <summary>
/// One line of the dungeon rating: count runs up to value at countSpeed per second; maxValue is
/// the target shown beside it and rating the share it adds to the tier-up rating.
/// </summary>
public class TierupClass
{
    public float count;
    public float countSpeed;
    public float value;
    public float maxValue;
    public float rating;
}
