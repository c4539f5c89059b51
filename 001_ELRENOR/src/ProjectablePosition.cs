/*
 * ELRENORMono component whose only declared member is a private PlaneProj field.
 */
using ELRENOR;
using UnityEngine;

public class ProjectablePosition : ELRENORMono
{
    PlaneProj proj;
}
