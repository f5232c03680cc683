/*
 * Exposes app ID, app version, language and country by calling same-named methods on a Java
 * binding object. The static constructor creates that object on first use of the class, after
 * attaching the current thread to JNI.
 */
namespace FLU {
public static class Platform {
    static UnityEngine.AndroidJavaObject androidBinding;
    static Platform(){
        UnityEngine.AndroidJNI.AttachCurrentThread();
        androidBinding = new UnityEngine.AndroidJavaObject("com.brinerex.FLU.FLUBinding");
    }                
    public static string getAppID() { return androidBinding.Call<string>("getAppID"); }
    public static string getAppVersion() { return androidBinding.Call<string>("getAppVersion"); }
    public static string getLanguage() { return androidBinding.Call<string>("getLanguage"); }
    public static string getCountry() { return androidBinding.Call<string>("getCountry"); }
}
}
