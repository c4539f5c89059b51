/// <summary>
/// A world map element whose content follows the map's zoom: scale 1 is its normal size.
/// </summary>
public interface IMagnifyable
{
    void Magnify(float scale);
}
