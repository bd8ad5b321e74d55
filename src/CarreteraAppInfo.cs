/// <summary>
/// Static app settings: a version string, the password for encrypting cached routes, Algolia and
/// Google keys, and ApiKey, which takes the Android key's value at type initialization.
/// </summary>
public class CarreteraAppInfo
{
    public static string CarreteraVersionNumber = "8.0";
    public static string EncryptionPassword = "YOUR_ENCRYPTION_PASSWORD";
    public static string AlgoliaApplicationId = "YOUR_ALGOLIA_APPLICATION_ID";
    public static string AlgoliaApiKey = "YOUR_ALGOLIA_API_KEY";
    public static string GoogleIosApiKey = "YOUR_GOOGLE_IOS_API_KEY";
    public static string GoogleAndroidApiKey = "YOUR_GOOGLE_ANDROID_API_KEY";

    public static string ApiKey = GoogleAndroidApiKey;
}
