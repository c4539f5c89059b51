/*
 * Empty Treatment subtype that Charlie tests for to recognise luggage orders.
 */
using UnityEngine;

public class LuggageTreatment : Treatment
{

}
