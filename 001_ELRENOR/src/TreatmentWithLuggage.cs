/*
 * Treatment subclass that adds no members of its own.
 */
using ELRENOR;
using UnityEngine;

public class TreatmentWithLuggage : Treatment
{
}
