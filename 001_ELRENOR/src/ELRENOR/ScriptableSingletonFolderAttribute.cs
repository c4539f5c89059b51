using System;

namespace ELRENOR
{
    /// <summary>
    /// The Resources folder that holds a ScriptableObjectSingleton's asset.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ScriptableSingletonFolderAttribute : Attribute
    {
        public readonly string folder;

        public ScriptableSingletonFolderAttribute(string folder)
        {
            this.folder = folder;
        }
    }
}
