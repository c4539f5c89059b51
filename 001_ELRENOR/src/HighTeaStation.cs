/*
 * A station that passes its just-upgraded state to an optional second high tea station and an
 * optional bought table, skipping whichever is unset.
 */
using UnityEngine;

public class HighTeaStation : Station
{
    [SerializeField] private Station secondHighTea;
    [SerializeField] private BuyableObject table;

    public Station GetSecondStation()
    {
        return secondHighTea;
    }

    public override void SetJustUpgraded(bool upgraded)
    {
        base.SetJustUpgraded(upgraded);

        if (secondHighTea != null)
            secondHighTea.SetJustUpgraded(upgraded);

        if (table != null)
            table.SetJustUpgraded(upgraded);
    }
}
