/// <summary>
/// Build settings chosen by the platform symbols of the build.
/// </summary>
public static class Config
{
    public enum BuildTargetType
    {
        UnityEditor,
        Android,
        Ios
    }

#if UNITY_EDITOR
    public static readonly BuildTargetType BuildTarget = BuildTargetType.UnityEditor;
#elif UNITY_ANDROID
    public static readonly BuildTargetType BuildTarget = BuildTargetType.Android;
#elif UNITY_IOS
    public static readonly BuildTargetType BuildTarget = BuildTargetType.Ios;
#endif
}
