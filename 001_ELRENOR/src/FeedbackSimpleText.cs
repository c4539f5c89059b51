/// <summary>
/// Payload of showFeedbackMessage: a text popped over the level, and how long it stays before its
/// disappear animation, in milliseconds.
/// </summary>
public class FeedbackSimpleText
{
    public string text;
    public int delayBeforeDisappear;
}
