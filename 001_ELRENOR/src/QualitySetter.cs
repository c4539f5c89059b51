/*
 * On Start, logs and sets Unity's quality level to index 0.
 */
using ELRENOR;
using UnityEngine;

public class QualitySetter : ELRENORMono
{
    void Start() {
        Debug.Log("Entering quality setters".InYellow());
        Debug.Log("Setting quality settings to level 0".InYellow());
        QualitySettings.SetQualityLevel(0);
    }
}
