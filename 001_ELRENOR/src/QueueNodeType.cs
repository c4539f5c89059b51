/// <summary>
/// Role of a station in the waiting lines: where WaitingQueue and WaitingRoom send its customers.
/// None keeps the station out of every line.
/// </summary>
public enum QueueNodeType
{
    None,
    WorkStation,
    QueueStation,
    WaitingStation,
    CommonStation
}
