// Stand-in for Unity UI Extensions' UIParticleSystem (UnityEngine.UI.Extensions.UIParticleSystem): a UI graphic that
// would draw the particles of the ParticleSystem beside it; here it draws nothing and keeps its material.
namespace UnityEngine.UI.Extensions
{
    public class UIParticleSystem : MaskableGraphic
    {
    }
}
