// Stand-in for the post-processing stack (UnityEngine.PostProcessing): nothing is processed; the profile keeps which
// effects are on.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public abstract class PostProcessingModel
    {
        public bool enabled;
    }

    [Serializable]
    public class AntialiasingModel : PostProcessingModel
    {
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public AntialiasingModel antialiasing = new AntialiasingModel();
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
