using System;

/// <summary>
/// Base of the plain (non-component) singletons such as AudioSingleton, GoogleAnalyticsSingleton,
/// TeleportSingleton and FacebookSingleton. The instance is made on first use through the
/// subclass's protected constructor. It derives from UnityEngine.Object only so that subclasses can
/// call Instantiate and Destroy directly, as AudioSingleton does.
/// </summary>
public class Singleton<T> : UnityEngine.Object where T : class
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // T is only constrained to a class, so this is a reference test and not
            // UnityEngine.Object's "destroyed" test.
            if (_instance == null)
                _instance = (T)Activator.CreateInstance(typeof(T), true);
            return _instance;
        }
    }
}
