/*
 * Turns the transform's movement into a facing, a lean and animator flags, in edit mode as well as
 * play. Update measures movement since the last position that differed, sets a target yaw and
 * eases the shown rotation toward it. LateUpdate then derives Z from y through the PlaneProj
 * singleton.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CharacterGroup : MonoBehaviour
{
    [Header("TRANSFORM"), Space(6)]
    public Transform characterTilt;
    private float currentTilt;
    public bool automateTilt;
    [Space(6)]
    public Transform character;
    public Animator characterAnimator;
    public float characterRotation;
    private float targetCharacterRotation;
    private Vector2 characterPos, previousCharacterPos;

    [Range(0, 30)]    public int tilt = 20;
    public float rotationLerpRate = 1;

    [Header("ANIMATOR PARAMETERS"), Space(6)]
    public bool run;
    public bool work;

    void Start ()
    {
        previousCharacterPos = characterPos = transform.position;
    }

    void Update ()
    {
        if (characterTilt && character)
        {
            CharacterOrientation();
        }
        else return;

        CalculateCharacterRotation();
        LerpCharacterRotation();

        if (characterAnimator)
        {
            UpdateAnimatorParameters();
        }
    }

    void LateUpdate()
    {
        SetZPos();
    }
    
    void SetZPos()
    {
       Vector3 newPos = transform.position;
       newPos.z = ELRENOR.Singleton<PlaneProj>.Instance.Z(newPos.y);
       transform.position = newPos;
    }

    void CharacterOrientation()
    {
        currentTilt = automateTilt ? AutomateTilt() : -tilt;
        characterTilt.localRotation = Quaternion.Euler(currentTilt, 0, 0);

        character.localRotation = Quaternion.Euler(0, characterRotation, 0);
    }

    float AutomateTilt()
    {
        // The lean grows with the absolute sine of the scaled rotation, from 0 up to the full
        // -tilt.
        return Mathf.Abs(Mathf.Sin(0.017453292f * characterRotation)) * -tilt;
    }

    void CalculateCharacterRotation()
    {
        characterPos = transform.position;

        // Standing still aims at 180 and returns before previousCharacterPos updates, so the next
        // step is measured from the last move.
        if (characterPos == previousCharacterPos)
        { targetCharacterRotation = 180; return;  }

        Vector2 dir = characterPos - previousCharacterPos;

        float sign = (dir.x > 0 ? 1 : -1);

        // Vector2.Angle is unsigned, so dir.x picks the side: moving along +x gives 90, along -x
        // gives -90.
        targetCharacterRotation = Vector2.Angle(Vector2.up, dir) * sign;

        previousCharacterPos = characterPos;
    }

    void LerpCharacterRotation()
    {
        characterRotation = Mathf.LerpAngle(characterRotation, targetCharacterRotation, Time.deltaTime * rotationLerpRate);
    }

    void UpdateAnimatorParameters()
    {
        characterAnimator.SetBool("run", run);
        characterAnimator.SetBool("work", work);
    }
}
