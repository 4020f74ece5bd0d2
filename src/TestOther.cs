/*
 * Each physics step logs "value" when the first character of s parses as an integer, stored in n,
 * else "string".
 */
using UnityEngine;

public class TestOther : MonoBehaviour
{
    public int n;
    public string s = string.Empty;
    
    private void FixedUpdate() {

        if (!string.IsNullOrEmpty(s) && int.TryParse(s.Substring(0, 1), out n))
        {
            Debug.Log("value");
        }
        else
        {
            Debug.Log("string");
        }
    }
}
