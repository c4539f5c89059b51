// Stand-in for Unity's SimpleAnimation sample component (SimpleAnimation): named states, one per clip, that play
// for the clip's length (looping clips wrap) at their speed, cross-fade their weights over game time, and a
// playable graph whose animation output the game weights against the Animator.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

public class SimpleAnimation : MonoBehaviour
{
    public interface State
    {
        string name { get; }
        AnimationClip clip { get; }
        float speed { get; set; }
        float weight { get; set; }
        float time { get; set; }
        float normalizedTime { get; set; }
    }

    private class ClipState : State
    {
        public string name { get; set; }
        public AnimationClip clip { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public float time { get; set; }
        public bool playing;
        // weight change per second while fading, and the weight it fades to
        public float fadeSpeed;
        public float targetWeight;

        public float normalizedTime
        {
            get { return clip.length > 0f ? time / clip.length : 0f; }
            set { time = value * clip.length; }
        }
    }

    /// <summary>
    /// Nothing in this stub reads playAutomatically or clip: no state is made from clip and nothing
    /// plays when the component is enabled, whereas the sample adds clip as its default state and
    /// plays it on enable when the flag is set.
    /// </summary>
    public bool playAutomatically = true;
    // the clip set on the component itself; the character's debug view shows it
    public AnimationClip clip;

    private readonly List<ClipState> m_States = new List<ClipState>();
    private PlayableGraph m_Graph;
    private bool m_HasGraph;

    public State this[string name]
    {
        get { return GetState(name); }
    }

    /// <summary>
    /// The graph made here gets an animation output but no clip playables and is never played, so
    /// states only advance their time and weight and never pose the Animator; the sample's graph
    /// plays the clips.
    /// </summary>
    public PlayableGraph GetGraph()
    {
        if (!m_HasGraph)
        {
            m_HasGraph = true;
            m_Graph = PlayableGraph.Create("SimpleAnimation");
            AnimationPlayableOutput.Create(m_Graph, "Animation", GetComponent<Animator>());
        }
        return m_Graph;
    }

    public State GetState(string stateName)
    {
        return m_States.Find(s => s.name == stateName);
    }

    public IEnumerable<State> GetStates()
    {
        return m_States.ToArray();
    }

    public void AddClip(AnimationClip clip, string newName)
    {
        var state = (ClipState)GetState(newName);
        if (state == null)
        {
            state = new ClipState { name = newName };
            m_States.Add(state);
        }
        state.clip = clip;
    }

    public bool Play(string stateName)
    {
        var state = (ClipState)GetState(stateName);
        if (state == null) return false;
        foreach (var other in m_States)
            if (other != state) StopState(other);
        Start(state);
        state.weight = state.targetWeight = 1f;
        state.fadeSpeed = 0f;
        return true;
    }

    public void CrossFade(string stateName, float fadeLength)
    {
        if (fadeLength <= 0f)
        {
            Play(stateName);
            return;
        }
        var state = (ClipState)GetState(stateName);
        if (state == null) return;
        foreach (var other in m_States)
        {
            if (other == state || !other.playing) continue;
            other.targetWeight = 0f;
            other.fadeSpeed = 1f / fadeLength;
        }
        Start(state);
        state.targetWeight = 1f;
        state.fadeSpeed = 1f / fadeLength;
    }

    public void Stop()
    {
        foreach (var state in m_States) StopState(state);
    }

    public void Stop(string stateName)
    {
        var state = (ClipState)GetState(stateName);
        if (state != null) StopState(state);
    }

    // a state already playing goes on from where it is
    private static void Start(ClipState state)
    {
        if (!state.playing) state.time = 0f;
        state.playing = true;
    }

    private static void StopState(ClipState state)
    {
        state.playing = false;
        state.time = 0f;
        state.weight = state.targetWeight = 0f;
        state.fadeSpeed = 0f;
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        foreach (var state in m_States)
        {
            if (!state.playing) continue;
            if (state.fadeSpeed > 0f)
            {
                state.weight = Mathf.MoveTowards(state.weight, state.targetWeight, state.fadeSpeed * dt);
                if (state.weight == state.targetWeight) state.fadeSpeed = 0f;
                if (state.weight <= 0f && state.targetWeight <= 0f)
                {
                    StopState(state);
                    continue;
                }
            }
            state.time += dt * state.speed;
            float length = state.clip ? state.clip.length : 0f;
            if (state.time < length) continue;
            if (state.clip && state.clip.isLooping && length > 0f) state.time %= length;
            else StopState(state);
        }
    }

    private void OnDestroy()
    {
        if (m_HasGraph) m_Graph.Destroy();
    }
}
