using System;

namespace ELRENOR
{
    /// <summary>
    /// An event of the EventHolder. PayloadType is the type its listeners receive, void for none.
    /// </summary>
    public interface IEmitable
    {
        Type PayloadType { get; }
    }
}
