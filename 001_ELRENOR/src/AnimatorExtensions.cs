using UnityEngine;

public static class AnimatorExtensions
{
    /// <summary>
    /// True when the animator's controller has a parameter of that name.
    /// </summary>
    public static bool HasProperty(this Animator animator, string name)
    {
        AnimatorControllerParameter[] parameters = animator.parameters;
        for (int i = 0; i < parameters.Length; i++)
        {
            if (parameters[i].name == name)
            {
                return true;
            }
        }
        return false;
    }
}
