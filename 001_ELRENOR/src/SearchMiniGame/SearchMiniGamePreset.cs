/*
 * Settings for one search round: how many objects to hide, the activation radius, and how long in
 * milliseconds the cursor must stay on an object.
 */
namespace SearchMiniGame
{
    public class SearchMiniGamePreset : MiniGamePreset
    {
        public int objectCount = 2;
        public float detectionDistance = 1;
        public int detectionDuration = 500; //ms
    }
}
