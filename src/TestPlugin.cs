using UnityEngine;
using BellaLio.Jni;
using UnityEngine.UI;

public class TestPlugin : MonoBehaviour
{
    Text textObj;

    // Start is called before the first frame update
    void Start()
    {
        textObj = GetComponent<Text>();
        // Outside Android, or if the Java call throws, the fallback string is shown.
        textObj.text =  BellaLio.Jni.Util.StaticCall<string>("sayHello","Invalid Response From JNI", "com.bellalio.texturehelper.HelloWorld");
    }
}
