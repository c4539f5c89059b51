/*
 * Singleton asset listing animation tags in named groups, each group pairing a name with its list
 * of tag strings.
 */
using System;
using System.Collections.Generic;
using ELRENOR;

[ScriptableSingletonFolder("AnimationParameters")]
public class AnimationTagList : ScriptableObjectSingleton<AnimationTagList>
{
    public List<AnimationTagGroup> tagGroups;

    [Serializable]
    public struct AnimationTagGroup
    {
        public string groupName;
        public List<string> tags;
    }
    
    
}
