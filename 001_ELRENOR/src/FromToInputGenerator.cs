/*
 * Returns a random integer between the two fields, both ends included; for example, 3 and 5 can
 * give 3, 4 or 5.
 */
using UnityEngine;
using UnityEngine.UI;

public class FromToInputGenerator : MonoBehaviour
{
    [SerializeField] private InputField from;
    [SerializeField] private InputField to;

    public int GetValue()
    {
        return Random.Range(int.Parse(from.text), int.Parse(to.text)+1);
    }
}
