// Stand-in for Unity UI Extensions' Gradient2 mesh effect (UnityEngine.UI.Extensions.Gradient2): it would tint the
// UI mesh beside it; here it only keeps the gradient the game reads.
namespace UnityEngine.UI.Extensions
{
    public class Gradient2 : MonoBehaviour
    {
        [SerializeField] private Gradient _effectGradient = new Gradient();

        public Gradient EffectGradient
        {
            get { return _effectGradient; }
            set { _effectGradient = value; }
        }
    }
}
