/// <summary>
/// Payload of customerStartedWork: the customer and the animation it plays while served.
/// </summary>
public class CustomerAndAnimation
{
    public Customer customer;
    public TimedAnimation animation;
}
