/*
 * Hands the settings of a chosen FacialExpression to the Character on the same GameObject each
 * time this component is enabled. Other code can swap in a different expression later through
 * ChangeExpression.
 */
using ELRENOR;
using UnityEngine;

public class FacialExpressionOverride : ELRENORMono
{
    [SerializeField] private FacialExpression facialExpression = default;

    private Character character;

    private void OnEnable()
    {
        this.character = this.GetComponent<Character>();

        if (!this.character)
        {
            Debug.LogWarning("FacialExpressionOverride component cannot find a Character component");
            return;
        }

        this.character.SetCurrentFacialExpressionSettings(this.facialExpression.settings);
    }

    public void ChangeExpression(FacialExpression expression)
    {
        this.character.SetCurrentFacialExpressionSettings(expression.settings);
    }
}
