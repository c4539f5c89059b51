namespace ELRENOR.Core
{
    /// <summary>
    /// Base of every state a BaseParam can name (ParamForState requires its state type to derive
    /// from it).
    /// </summary>
    public abstract class BaseState
    {
    }
}
