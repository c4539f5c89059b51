/*
 * At Start, reads Assets/{inputFileName}.txt and writes each distinct character it contains, in
 * first-seen order, as one line to Assets/{outputFileName}.txt.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SymbolChecker : MonoBehaviour
{
    public string inputFileName;
    public string outputFileName;

    
    void Start()
    {
        ReadString();
    }

    void ReadString()
    {
        Debug.LogErrorFormat("Start readying {0}", 1);
        List<char> chars = new List<char>();
        string path = string.Format("Assets/{0}.txt", inputFileName);
        
        using (StreamReader reader = new StreamReader(path))
        {
            string line;
            // ReadLine strips line breaks, so they never enter the list. Input "abca" then "bd"
            // yields "abcd".
            while ((line = reader.ReadLine()) != null)
            {
                var nextChars = line.ToCharArray();
                foreach (var aChar in nextChars)
                {
                    // List.Contains scans linearly, which keeps first-seen order at the cost of a
                    // full search per character.
                    if (chars.Contains(aChar)) continue;
                    chars.Add(aChar);
                }
            }
        }

        string path2 = string.Format("Assets/{0}.txt", outputFileName);
        using (StreamWriter writer = new StreamWriter(path2))
        {
            string line = string.Empty;
            Debug.LogErrorFormat("count  {0}", chars.Count);

            foreach (char aChar in chars)
            {
                line += aChar;
            }
            writer.WriteLine(line);
        }
        
    }
}
