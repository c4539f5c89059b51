/// <summary>
/// Declares no members of its own; all its behaviour comes from Station.
/// </summary>
public class LiftWaitingStation : Station {

}
