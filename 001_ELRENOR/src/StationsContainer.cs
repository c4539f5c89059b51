/*
 * Awake publishes the inspector's station list through the static Stations for other code.
 */
using System.Collections.Generic;
using ELRENOR;
 
 public class StationsContainer : ELRENORMono
{
    public List<Station> StationsInstace;
    public static List<Station> Stations;
    
    private void Awake()
    {
        Stations = StationsInstace;
    }
}
