/*
 * Singleton asset type for tagged animation clips; TaggedAnimation pairs a clip with a list of tag
 * strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

    [ScriptableSingletonFolder("AnimationParameters")]
    public class AnimationsManifest : ScriptableObjectSingleton<AnimationsManifest>
    {


        /// <summary>
        /// Reads the base class's stored instance field directly instead of going through the base
        /// Instance property.
        /// </summary>
        public static AnimationsManifest Instance
        {
            get
            {
                return ScriptableObjectSingleton<AnimationsManifest>._instance;
            }
        }

        public void RefreshList()
        {
        }

        private void AddFrom(string path, string tag = "")
        {
        }

        [Serializable]
        public struct TaggedAnimation
        {
            public AnimationClip clip;

            public List<string> tags;

            /// <summary>
            /// The tag list is always created, so tags is never null after this constructor, and a
            /// null or empty tag leaves it empty.
            /// </summary>
            public TaggedAnimation(AnimationClip databaseClip, string tag = "")
            {
                this.clip = databaseClip;
                this.tags = new List<string>();
                if (!string.IsNullOrEmpty(tag))
                    this.tags.Add(tag);
            }
        }
    }
