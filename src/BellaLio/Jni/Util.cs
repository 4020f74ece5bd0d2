/*
 * Calls a parameterless static Java method through Unity's Android bridge, returning the given
 * default off Android or when the call throws.
 */
using UnityEngine;
using System;

namespace BellaLio.Jni
{
    class Util
    {
        public static T StaticCall<T>(string methodName, T defaultValue, string androidJavaClass)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return defaultValue;
            }

            try
            {
                // The using block releases the Java class reference after the call.
                using (AndroidJavaClass jclass = new AndroidJavaClass(androidJavaClass))
                {
                    if (jclass != null)
                    {
                        T result = (T)jclass.CallStatic<T>(methodName);
                        return result;
                    }
                    else
                    {
                        return defaultValue;
                    }
                }
            }catch(Exception)
            {
                // A missing class or method lands here and yields the default.
                return defaultValue;
            }
            
           
        }
    }
}
