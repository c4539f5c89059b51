using UnityEngine;

namespace SearchMiniGame
{
    /// <summary>
    /// Where the searched customer stands when its body type is one of bodyTypes; the customer also
    /// takes this object's layer.
    /// </summary>
    public class CustomerPosition : MonoBehaviour
    {
        public CharacterBodyType[] bodyTypes;
    }
}
