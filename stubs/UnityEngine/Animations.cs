// Stand-in for UnityEngine.Animations: the animation playables and output. They take part in a playable graph
// (Playables.cs) like any playable; nothing is posed.
using UnityEngine.Playables;

namespace UnityEngine.Animations
{
    public struct AnimatorControllerPlayable
    {
    }

    public struct AnimationClipPlayable : IPlayable
    {
        internal PlayableNode node;
        internal AnimationClip clip;

        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip)
        {
            var p = new AnimationClipPlayable { node = graph.NewNode(null, 0), clip = clip };
            p.node.duration = clip != null ? clip.length : double.MaxValue;
            return p;
        }

        public PlayableHandle GetHandle() { return new PlayableHandle(node); }
        public static implicit operator Playable(AnimationClipPlayable playable) { return new Playable(playable.node); }
    }

    /// <summary>Sends a graph's animation to an Animator, with a weight.</summary>
    public struct AnimationPlayableOutput : IPlayableOutput
    {
        internal OutputData data;

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            return new AnimationPlayableOutput { data = graph.AddOutput(typeof(AnimationPlayableOutput), target) };
        }

        public PlayableOutputHandle GetHandle() { return new PlayableOutputHandle { data = data }; }

        public static implicit operator PlayableOutput(AnimationPlayableOutput output) { return new PlayableOutput(output.data); }
        public static explicit operator AnimationPlayableOutput(PlayableOutput output) { return new AnimationPlayableOutput { data = output.data }; }
    }
}
