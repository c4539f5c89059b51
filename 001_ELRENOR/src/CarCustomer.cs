/*
 * Customer type whose FulfillRequirement override applies no constraints at all.
 */
using UnityEngine;

public class CarCustomer : Customer
{
    protected override void FulfillRequirement()
    {  
    }
}
