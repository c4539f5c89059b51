using System;

/// <summary>
/// Layout of the tray for one inventory size: items per grid row and background size.
/// </summary>
[Serializable]
public class TrayInfo
{
    public int TraySize;
    public int GridCapacity;
    public float BackgroundWidth;
    public float BackgroundHeigh;
}
