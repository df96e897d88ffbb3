/*
 * Looks up how often a password appears in known breaches without sending the password or its full
 * hash. It hashes the text with SHA-1, requests the range for the first five hex characters, and
 * scans the reply lines for the remaining suffix to read its count.
 */
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class PasswordAnalyzer : MonoBehaviour
{
    // Returns how often the password appears in known breaches, -1 if no answer was received
    public static int CheckHIBP(string password)
    {
        byte[] hash = new SHA1Managed().ComputeHash(Encoding.UTF8.GetBytes(password));
        StringBuilder hashBuilder = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // x2 gives two lowercase hex digits per byte, so the 20-byte hash becomes 40
            // characters.
            hashBuilder.Append(hash[i].ToString("x2"));
        }
        string hashString = hashBuilder.ToString();

        // Only the first five characters of the hash are sent to the service
        string response = "";
        using (WebClient client = new WebClient())
        {
            response = client.DownloadString(GlobalSettings.passwordRangeServiceUrl + hashString.Substring(0, 5));
            Debug.Log("HIBP: " + response);
        }

        if (response.Equals(""))
        {
            return -1;
        }

        using (StringReader reader = new StringReader(response))
        {
            // The suffix is uppercased to match the reply lines, which are read as SUFFIX:COUNT.
            string hashSuffix = hashString.Substring(5).ToUpper();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.StartsWith(hashSuffix))
                {
                    string[] parts = line.Split(':');
                    Debug.Log(int.Parse(parts[1]));
                    return int.Parse(parts[1]);
                }
            }
        }
        // A non-empty reply with no matching suffix means zero known occurrences.
        return 0;
    }
}
