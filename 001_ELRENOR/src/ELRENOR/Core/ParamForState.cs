namespace ELRENOR.Core
{
    /// <summary>
    /// Parameter that asks for the state T; used as is when the state needs no data.
    /// </summary>
    public class ParamForState<T> : BaseParam where T : BaseState
    {
        public ParamForState()
        {
            stateType = typeof(T);
        }
    }
}
